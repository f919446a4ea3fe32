/*
 * A temporary menu that lets four players each pick a character and an input type with sliders,
 * starting from the saved default board and writing the choices back into the save before a scene
 * change. Start copies the board's players into two per-index lists and pushes them through the
 * two Set…SliderValue helpers, which keep each slider and its list entry in step. New Game reloads
 * a fresh save from the "Save/save" resource, while Continue and Just Minigame only overwrite the
 * players on the current save. While queueUp is on, minigame buttons just collect scene paths,
 * which ride along with the next scene change.
 */
using core;
using player;
using shared;
using static shared.Save;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ui
{
    /*
     * Temporary main menu while we have multiple minigames.
     * */
    public class TempMainMenu : MonoBehaviour
    {
        [SerializeField] private GameObject continueButtonObject = null;
        [SerializeField] private GameObject nonMinigameContainer = null;
        [SerializeField] private GameObject minigameContainer = null;
        [SerializeField, Tooltip("Using this, a bunch of minigames can be queued up for testing.")] private Toggle queueUp = null;
        public Slider p1Character = null;
        public Slider p2Character = null;
        public Slider p3Character = null;
        public Slider p4Character = null;

        public Slider p1Ai = null;
        public Slider p2Ai = null;
        public Slider p3Ai = null;
        public Slider p4Ai = null;

        /// <summary>
        /// Paths added while queueUp is on; every later scene change passes them along as an array,
        /// and nothing here clears them.
        /// </summary>
        private List<string> queuedUpScenes = new List<string>();
        /// <summary>
        /// Defaults only, replaced in Start by lists built from the save; Start then reads indices
        /// 0 to 3, so the default board must hold at least four players.
        /// </summary>
        private List<PlayerProfile.PlayerType> typesByPlayerIndex = new List<PlayerProfile.PlayerType>
        {
            PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human,
            PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human
        };
        private List<string> charactersByPlayerIndex = new List<string>
        {
            "Ashe", "Shinji", "Joel", "Nubia"
        };

        public void Start()
        {
            this.ToggleContinueState();

            // Character names map to slider positions 0 to 5; any name outside the five listed
            // falls to 5, which SetCharacterSliderValue then turns into "Raquel", e.g. "Knute"
            // gives 4 but an unknown name ends up as "Raquel".
            this.charactersByPlayerIndex = new List<string>(Game.Instance.Save.saveData.GetDefaultBoard().Players.Select(p => { return p.Character; }));
            this.SetCharacterSliderValue(p1Character, 0, this.charactersByPlayerIndex[0] == "Ashe" ? 0 :
                                                              this.charactersByPlayerIndex[0] == "Shinji" ? 1 :
                                                              this.charactersByPlayerIndex[0] == "Joel" ? 2 :
                                                              this.charactersByPlayerIndex[0] == "Nubia" ? 3 :
                                                              this.charactersByPlayerIndex[0] == "Knute" ? 4 : 5);
            this.SetCharacterSliderValue(p2Character, 1, this.charactersByPlayerIndex[1] == "Ashe" ? 0 :
                                                              this.charactersByPlayerIndex[1] == "Shinji" ? 1 :
                                                              this.charactersByPlayerIndex[1] == "Joel" ? 2 :
                                                              this.charactersByPlayerIndex[1] == "Nubia" ? 3 :
                                                              this.charactersByPlayerIndex[1] == "Knute" ? 4 : 5);
            this.SetCharacterSliderValue(p3Character, 2, this.charactersByPlayerIndex[2] == "Ashe" ? 0 :
                                                              this.charactersByPlayerIndex[2] == "Shinji" ? 1 :
                                                              this.charactersByPlayerIndex[2] == "Joel" ? 2 :
                                                              this.charactersByPlayerIndex[2] == "Nubia" ? 3 :
                                                              this.charactersByPlayerIndex[2] == "Knute" ? 4 : 5);
            this.SetCharacterSliderValue(p4Character, 3, this.charactersByPlayerIndex[3] == "Ashe" ? 0 :
                                                              this.charactersByPlayerIndex[3] == "Shinji" ? 1 :
                                                              this.charactersByPlayerIndex[3] == "Joel" ? 2 :
                                                              this.charactersByPlayerIndex[3] == "Nubia" ? 3 :
                                                              this.charactersByPlayerIndex[3] == "Knute" ? 4 : 5);

            // The slider position is the PlayerType's integer value, so slider steps must follow
            // the enum's order.
            this.typesByPlayerIndex = new List<PlayerProfile.PlayerType>(Game.Instance.Save.saveData.GetDefaultBoard().Players.Select(p => { return p.InputType; }));
            this.SetAISliderValue(p1Ai, 0, (int)this.typesByPlayerIndex[0]);
            this.SetAISliderValue(p2Ai, 1, (int)this.typesByPlayerIndex[1]);
            this.SetAISliderValue(p3Ai, 2, (int)this.typesByPlayerIndex[2]);
            this.SetAISliderValue(p4Ai, 3, (int)this.typesByPlayerIndex[3]);

            Game.Instance.Updater.UnregisterAllNulls();
        }

        private void ToggleContinueState()
        {
            // Shown when the default board is past turn 1 or not in a minigame; on turn 1 during a
            // minigame it is hidden.
            this.continueButtonObject.SetActive(Game.Instance.Save.saveData.GetDefaultBoard().CurrentTurn > 1 || !Game.Instance.Save.saveData.GetDefaultBoard().IsInMinigame());
        }

        /// <summary>
        /// These four take a player index and change only the list, leaving the matching slider as
        /// it was.
        /// </summary>
        public void OnToggle_Human(int value)
        {
            this.typesByPlayerIndex[value] = PlayerProfile.PlayerType.Human;
        }

        public void OnToggle_Easy(int value)
        {
            this.typesByPlayerIndex[value] = PlayerProfile.PlayerType.AI_Easy;
        }

        public void OnToggle_Medium(int value)
        {
            this.typesByPlayerIndex[value] = PlayerProfile.PlayerType.AI_Medium;
        }

        public void OnToggle_Hard(int value)
        {
            this.typesByPlayerIndex[value] = PlayerProfile.PlayerType.AI_Hard;
        }

        /// <summary>
        /// The float value is truncated to an int and written back, so the slider snaps to a whole
        /// step and the list matches what it shows.
        /// </summary>
        public void OnToggle_P1Type(Slider slider)
        {
            this.SetAISliderValue(slider, 0, (int)slider.value);
        }

        public void OnToggle_P2Type(Slider slider)
        {
            this.SetAISliderValue(slider, 1, (int)slider.value);
        }

        public void OnToggle_P3Type(Slider slider)
        {
            this.SetAISliderValue(slider, 2, (int)slider.value);
        }

        public void OnToggle_P4Type(Slider slider)
        {
            this.SetAISliderValue(slider, 3, (int)slider.value);
        }

        /// <summary>
        /// The cast is not range-checked, so a slider value outside the enum's members is stored as
        /// that raw number.
        /// </summary>
        private void SetAISliderValue(Slider slider, int playerIndex, int value)
        {
            this.typesByPlayerIndex[playerIndex] = (PlayerProfile.PlayerType)value;
            slider.value = value;
        }

        public void OnToggle_P1Character(Slider slider)
        {
            int value = (int)slider.value;
            this.SetCharacterSliderValue(slider, 0, value);
        }

        public void OnToggle_P2Character(Slider slider)
        {
            int value = (int)slider.value;
            this.SetCharacterSliderValue(slider, 1, value);
        }

        public void OnToggle_P3Character(Slider slider)
        {
            int value = (int)slider.value;
            this.SetCharacterSliderValue(slider, 2, value);
        }

        public void OnToggle_P4Character(Slider slider)
        {
            int value = (int)slider.value;
            this.SetCharacterSliderValue(slider, 3, value);
        }

        private void SetCharacterSliderValue(Slider slider, int playerIndex, int value)
        {   
            slider.value = value;
            // Values 0 to 4 each name one character; any other value, including 5, gives "Raquel".
            this.charactersByPlayerIndex[playerIndex] = value == 0 ? "Ashe" :
                                                        value == 1 ? "Shinji" :
                                                        value == 2 ? "Joel" :
                                                        value == 3 ? "Nubia" :
                                                        value == 4 ? "Knute" : "Raquel";
            // ColorBlock is a struct, so the copy is edited and then assigned back to
            // slider.colors; editing it without that assignment would not change the slider.
            var colors = slider.colors;
            colors.highlightedColor = value == 0 ? ColorExtensions.GetFromHex("FF8989FF") :
                                                        value == 1 ? ColorExtensions.GetFromHex("F996FFFF") :
                                                        value == 2 ? ColorExtensions.GetFromHex("FFFFFFFF") :
                                                        value == 3 ? ColorExtensions.GetFromHex("A3F8FFFF") :
                                                        value == 4 ? ColorExtensions.GetFromHex("28CC28FF") :ColorExtensions.GetFromHex("FFFCB3FFF");
            // Copying the highlight tint into normalColor makes the slider show the character's
            // color even when it isn't highlighted.
            colors.normalColor = colors.highlightedColor;
            slider.colors = colors;
        }

        public void OnButton_RandomizeSeed()
        {
            // ToFileTimeUtc counts 100-nanosecond ticks as a positive long; taking it modulo
            // int.MaxValue keeps the result between 0 and int.MaxValue - 1, so the int cast loses
            // nothing.
            Game.Instance.Save.saveData.GetDefaultBoard().Seed = (int)(DateTime.Now.ToFileTimeUtc() % int.MaxValue);
        }

        public void OnButton_FlipToJustMinigames()
        {
            // Each container flips on its own, so they only swap views when exactly one of them
            // starts active.
            this.nonMinigameContainer.SetActive(!this.nonMinigameContainer.activeSelf);
            this.minigameContainer.SetActive(!this.minigameContainer.activeSelf);
        }

        public void OnButton_NewGame()
        {
            // The save is rebuilt with the chosen players before the board scene loads, so a new
            // game starts from the resource's data.
            this.ResetSave();
            this.OnButton_ChangeScene("Scenes/Board/TicketToMetroBoard");
        }

        public void OnButton_ContinueGame()
        {
            this.ResetPlayers();
            this.OnButton_ChangeScene("Scenes/Board/TicketToMetroBoard");
        }

        public void OnButton_JustMinigame(string scenePath)
        {
            // With queueUp on, the click only records the path and no scene change happens.
            if (this.queueUp.isOn)
            {
                this.queuedUpScenes.Add(scenePath);
                return;
            }

            this.ResetPlayers();
            this.OnButton_ChangeScene(scenePath);
        }

        public void OnButton_ChangeScene(string scenePath)
        {
            // The New Game, Continue and Just Minigame paths have already written the chosen
            // players into the save before reaching this call.
            Game.Instance.ReloadCurrentPlayers();
            Game.Instance.SceneChanger.DoSceneChange(scenePath, true, this.queuedUpScenes.ToArray());
        }

        private void ResetSave()
        {
            // The loaded saveData replaces Game.Instance.Save's data before RequestSave stores it.
            SaveData saveData = YamlHandler.LoadYamlResource<SaveData>("Save/save");
            // The loop is fixed at four, so the resource's default board must hold at least four
            // players.
            for (int i = 0; i < 4; i++)
            {
                saveData.GetDefaultBoard().Players[i].Character = this.charactersByPlayerIndex[i];
                saveData.GetDefaultBoard().Players[i].InputType = this.typesByPlayerIndex[i];
            }
            Game.Instance.Save.saveData = saveData;
            Game.Instance.Save.RequestSave();
        }

        /// <summary>
        /// Edits the current save in place, so only each player's character and input type change
        /// and the rest of the board is kept.
        /// </summary>
        private void ResetPlayers()
        {
            for (int i = 0; i < 4; i++)
            {
                Game.Instance.Save.saveData.GetDefaultBoard().Players[i].Character = this.charactersByPlayerIndex[i];
                Game.Instance.Save.saveData.GetDefaultBoard().Players[i].InputType = this.typesByPlayerIndex[i];
            }
            Game.Instance.Save.RequestSave();
        }

        public void OnButton_Quit()
        {
            // Application.Quit has no effect when running inside the Unity editor.
            Application.Quit();
        }
    }
}
