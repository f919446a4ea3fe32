// Host-side helper of the Rewired stand-in (not Rewired's API): connects joysticks and resets input.
using System;

namespace Rewired
{
    /// <summary>
    /// For the program playing the engine. Keys are pressed through UnityEngine.Host.SetKey;
    /// joystick elements through Joystick.SetButton/SetAxis (ids listed on Joystick). Values take
    /// effect from the next engine frame; nothing needs calling per frame.
    /// </summary>
    public static class HostInput
    {
        public const int LeftStickY = 1;
        public const int ButtonB = 7;

        /// <summary>
        /// Back to the start: a fresh keyboard, no joysticks, playerCount players (ids from 0) with
        /// their default keyboard maps, no ControllerPreDisconnectEvent handlers.
        /// </summary>
        public static void Reset(int playerCount = 4)
        {
            ReInput.Reset(playerCount);
        }

        /// <summary>
        /// Connects a gamepad with the next joystick id and assigns it, with its default map, to the
        /// first player (by id) who has no joystick. The device guid defaults to one made from the id.
        /// </summary>
        public static Joystick AddJoystick(string name, Guid deviceInstanceGuid = default(Guid))
        {
            int id = ReInput.nextJoystickId++;
            if (deviceInstanceGuid == Guid.Empty)
            {
                deviceInstanceGuid = new Guid(id + 1, 0x6a6f, 0x7973, 0, 0, 0, 0, 0, 0, 0, 0);
            }
            Joystick joystick = new Joystick(id, name, deviceInstanceGuid);
            ReInput.joysticks.Add(joystick);
            Player free = ReInput.playerList.Find(p => p.controllers.joystickCount == 0);
            if (free != null)
            {
                free.controllers.AddController(joystick, false);
            }
            return joystick;
        }
    }
}
