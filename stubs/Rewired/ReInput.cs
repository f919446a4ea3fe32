// Stand-in for Rewired's ReInput: the players, the controllers and the controller events.
using System;
using System.Collections.Generic;

namespace Rewired
{
    /// <summary>
    /// Starts with the keyboard, no joysticks and four players (ids 0-3), each with its default
    /// keyboard map; HostInput changes this. Device values are sampled on the first read of each
    /// engine frame.
    /// </summary>
    public static partial class ReInput
    {
        private static readonly PlayerHelper playerHelper = new PlayerHelper();
        private static readonly ControllerHelper controllerHelper = new ControllerHelper();

        internal static Keyboard keyboard;
        internal static List<Joystick> joysticks;
        internal static List<Player> playerList;
        internal static int nextJoystickId;
        private static int sampledFrame;

        static ReInput()
        {
            Reset(4);
        }

        public static PlayerHelper players
        {
            get { return playerHelper; }
        }

        public static ControllerHelper controllers
        {
            get { return controllerHelper; }
        }

        /// <summary>Raised while a joystick that is going away is still assigned to its players.</summary>
        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;

        internal static void Reset(int playerCount)
        {
            ControllerPreDisconnectEvent = null;
            keyboard = new Keyboard();
            joysticks = new List<Joystick>();
            playerList = new List<Player>();
            nextJoystickId = 0;
            sampledFrame = -1;
            for (int i = 0; i < playerCount; ++i)
            {
                playerList.Add(new Player(i));
            }
        }

        /// <summary>
        /// Samples every device on the first read in each engine frame. Each device knows its value
        /// in the frame before too, so ButtonDown/Up are right even after frames nobody read.
        /// </summary>
        internal static void EnsureCurrent()
        {
            if (UnityEngine.Time.frameCount == sampledFrame)
            {
                return;
            }
            sampledFrame = UnityEngine.Time.frameCount;
            float now = UnityEngine.Time.unscaledTime;
            keyboard.Sample(now);
            for (int i = 0; i < joysticks.Count; ++i)
            {
                joysticks[i].Sample(now);
            }
        }
    }
}
