/*
 * Remaps player 1's keyboard A button from Z to Q and checks that the change holds both now and
 * after the saved maps are reloaded in a fresh game. RemapAToQ edits a keyboard map, AfterPressing
 * taps one key over two frames, and the save stores the remapped map under the keyboard's device
 * id. After a host and input reset, the defaults apply until the saved map is fetched and applied
 * again.
 */
using System.Collections.Generic;
using input;
using player;
using Rewired;
using UnityEngine;
using Xunit;

namespace Tests.Shared
{
    public class RemappingTests : SharedScene
    {
        private static string KeyboardId
        {
            get { return ReInput.controllers.Keyboard.deviceInstanceGuid.ToString(); }
        }

        /// <summary>
        /// Player 0's keyboard map with the A button moved from Z to Q, as the options menu makes it.
        /// </summary>
        private static ControllerMap RemapAToQ(PlayerProfile profile)
        {
            ControllerMap map = new KeyboardMap((KeyboardMap)profile.rewiredPlayer.controllers.maps.GetFirstMapInCategory(ReInput.controllers.Keyboard, 0));
            // The element map is found by its action's descriptive name, "A Button".
            ActionElementMap aMap = map.GetFirstElementMapMatch(aem => aem.actionDescriptiveName == "A Button");
            ElementAssignment change = new ElementAssignment(ControllerType.Keyboard, ControllerElementType.Button, (int)KeyCode.Q,
                AxisRange.Full, KeyCode.Q, ModifierKeyFlags.None, aMap.actionId, Pole.Positive, false);
            // Giving the new assignment the existing element map's id makes it replace the Z
            // binding, which is why Z then gives no hit.
            change.elementMapId = aMap.id;
            map.ReplaceOrCreateElementMap(change);
            return map;
        }

        private Recorder AfterPressing(KeyCode key)
        {
            // The recorder is made before pressing, so it counts only this tap: one frame down,
            // one frame up.
            Recorder recorder = new Recorder(game.CurrentPlayers[0]);
            Host.SetKey(key, true);
            Frames(1);
            Host.SetKey(key, false);
            Frames(1);
            return recorder;
        }

        [Fact]
        public void ASavedRemappingMovesTheActionAndSurvivesASaveAndReload()
        {
            ControllerMap remapped = RemapAToQ(game.CurrentPlayers[0]);
            game.CurrentPlayers[0].RemapControls(remapped);
            game.Save.saveData.CustomControllerMaps.Add(KeyboardId, new SavedRemapping());
            game.Save.saveData.CustomControllerMaps[KeyboardId].AddMap(remapped);
            game.Save.RequestSave();
            Assert.Equal(1, AfterPressing(KeyCode.Q).AHits);
            Assert.Equal(0, AfterPressing(KeyCode.Z).AHits);

            // The next run: fresh devices with their default maps, and the save read from disk.
            Host.Reset();
            HostInput.Reset(4);
            game = CreateGame();
            Frames(1);
            // With the defaults back, Z is A again until the saved map is applied.
            Assert.Equal(1, AfterPressing(KeyCode.Z).AHits);
            SavedRemapping saved = game.Save.saveData.CustomControllerMaps[KeyboardId];
            PlayerProfile first = game.CurrentPlayers[0];
            first.RemapControls(saved.GetNextAvailable(first.rewiredPlayer.controllers.maps.GetFirstMapInCategory(ReInput.controllers.Keyboard, 0)));

            Assert.Equal(1, AfterPressing(KeyCode.Q).AHits);
            Assert.Equal(0, AfterPressing(KeyCode.Z).AHits);
            // B on X is unaffected by the remap.
            Assert.Equal(1, AfterPressing(KeyCode.X).BHits);
            // Asked again, the saved remapping returns null, so its one map is not handed out
            // twice.
            Assert.Null(saved.GetNextAvailable(first.rewiredPlayer.controllers.maps.GetFirstMapInCategory(ReInput.controllers.Keyboard, 0)));
        }
    }
}
