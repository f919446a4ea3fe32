/*
 * A character-select submenu where each human player moves a cursor over a grid of character
 * selectables. Confirmed picks are packed into one int, which goes to the confirm callback once
 * all four player slots are confirmed. Initialize builds the grid once from loaded character data.
 * Display stores the human players and starts the intro animation, and its "Intro ended" alert
 * spawns one cursor per human. Each selection clears that slot's bit in playersToConfirm and, for
 * certain slots, spawns an AI cursor for the next open slot; a deselection sets the bit again.
 * Cancelling from a human cursor plays the outro, whose "Outro ended" alert calls the cancel
 * callback and resets state.
 */
using player;
using ui;
using UnityEngine;
using UnityEngine.UI;
using core;
using core.command;
using dlc;
using shared;
using System.Linq;
using System.Collections.Generic;

namespace ui.mainMenu
{
    public class SetupSubmenuCharacters : MonoBehaviour, ISetupSubmenu, IObserver
    {
        /// <summary>
        /// Filled in Initialize, in character-index order. List position is used for both grid
        /// layout and neighbor links.
        /// </summary>
        private List<CharacterSelectSelectable> characterSelectables = new List<CharacterSelectSelectable>();
        /// <summary>
        /// Tracked so CleanUp can destroy them. DisableInteraction finds cursors through the
        /// hierarchy instead.
        /// </summary>
        private List<MenuCursor> characterSelectableCursors = new List<MenuCursor>();

        [SerializeField, Tooltip("These are the containers for information about the character a player is highlighting, in player order.")]
        private CharacterSelectInfo[] playerUIRegions;

        [SerializeField]
        private string characterDataYamlResource;

        private Callbacks.VInt howToConfirmSetting;
        private Callbacks.Void howToCancel;
        private bool isMidCancel;
        private string setupResourcesDirectory;
        /// <summary>
        /// Bits 0 to 11 hold a 3-bit character index per slot. Bits 12 to 19 hold a 2-bit player
        /// type per slot. Each selection overwrites only its own slot's fields.
        /// </summary>
        private int selections;

        // This holds bits that are 1 if there is **a** player to fill with a given value. Once a player confirms, they're removed from playersToConfirm.
        private int playersToConfirm;

        // Kept from Display, because it is needed multiple times.
        private PlayerProfile[] humanPlayers;

        /// <summary>
        /// Makes repeated Initialize calls return early, so the grid is built only once.
        /// </summary>
        private bool hasBeenInitialized;
        [SerializeField]
        private Animator myAnimator;

        [SerializeField, Tooltip("Receives alerts when intro and outro animations complete.")]
        private AnimatorAlerter animatorAlerter;

        [SerializeField]
        private Transform brochureInteriorContainer;

        public void Initialize(string setupResourcesDirectory, Callbacks.VInt howToConfirmSetting, Callbacks.Void howToCancel, params PlayerProfile[] setTheseLater)
        {
            if (hasBeenInitialized)
            {
                return;
            }

            // 2^4 - 1 = 15 sets bits 0 to 3, one per player slot, whatever the number of humans.
            playersToConfirm = (int)Mathf.Pow(2, 4) - 1;
            this.setupResourcesDirectory = setupResourcesDirectory;
            this.howToConfirmSetting = howToConfirmSetting;
            this.howToCancel = howToCancel;

            // The loader must be initialized with the YAML resource before its data is read on the
            // next line.
            CharacterDataLoader.Initialize(characterDataYamlResource);

            // Load character data, make selectables.
            var loaded = CharacterDataLoader.LoadedCharacterData as IEnumerable<CharacterDataLoader.CharacterData>;

            // We maintain these in-order. Need in order for cursor positioning and adjacency as well.
            loaded = loaded.OrderBy((CharacterDataLoader.CharacterData cd) => { return cd.CharacterIndex; }).ToList();
            // Lays the selectables out in two columns: x is -1 for even i and 1 for odd i. Rows
            // use integer division, (1 - i/2) * 3, so i = 0 and 1 sit at y 3, i = 2 and 3 at y 0,
            // and i = 4 and 5 at y -3.
            for (int i = 0; i < loaded.Count(); i++)
            {
                GameObject selectableObj = ResourceLoader.Instantiate(setupResourcesDirectory + "/CharacterSelectable", false, brochureInteriorContainer);
                selectableObj.transform.localPosition = new Vector2(i % 2 == 0 ? -1 : 1, (1 - i / 2) * 3);
                CharacterSelectSelectable selectable = selectableObj.GetComponentOrThrow<CharacterSelectSelectable>();
                selectable.Initialize(this.playerUIRegions, loaded.ElementAt(i), this.OnCharacterSelect, this.OnCharacterDeselect, setupResourcesDirectory);
                characterSelectables.Add(selectable);
            }

            // Links each selectable to its row partner and to the ones directly above and below in
            // the same column. For example, i = 2 gets neighbors 3, 4 and 0.
            for (int i = 0; i < characterSelectables.Count; i++)
            {
                if (i % 2 == 0 && i + 1 < characterSelectables.Count)
                {
                    characterSelectables[i].AddNeighbor(characterSelectables[i + 1]);
                }
                else if (i % 2 == 1 && i - 1 >= 0)
                {
                    characterSelectables[i].AddNeighbor(characterSelectables[i - 1]);
                }

                if (i + 2 < characterSelectables.Count)
                {
                    characterSelectables[i].AddNeighbor(characterSelectables[i + 2]);
                }

                if (i - 2 >= 0)
                {
                    characterSelectables[i].AddNeighbor(characterSelectables[i - 2]);
                }
            }

            hasBeenInitialized = true;
        }

        public void Display(params player.PlayerProfile[] humanPlayers)
        {
            // Refreshes every selectable's model before showing, whenever a CheatCodesManager
            // instance exists.
            if (CheatCodesManager.Instance != null)
            {
                for (int i = 0; i < characterSelectables.Count; i++)
                {
                    characterSelectables[i].RefreshCharacterModel();
                }
            }

            // Assume this holds 0 <= count <= playerCount.
            if (humanPlayers.Length == 0)
            {
                // Zero humans only logs an error. Execution continues, and EnableInteraction then
                // spawns no cursors.
                core.Logger.Error("Having 0 human players is currently not supported in character selection.");
            }

            this.humanPlayers = humanPlayers;

            // Prepare to receive the transition to its next step.
            this.animatorAlerter.AddObserver(this);
            // The observer was registered just before the trigger, so the intro's end alert
            // reaches Alert.
            this.Display();
        }

        public void Display()
        {
            this.myAnimator.SetTrigger("Display");
        }

        /// <summary>
        /// Each handled alert removes this observer again. On "Outro ended", the cancel callback
        /// runs before CleanUp, and isMidCancel is cleared last.
        /// </summary>
        public void Alert(IObservable observee, string additionalInfo)
        {
            if (observee.Equals(animatorAlerter))
            {
                if (additionalInfo.Equals("Intro ended"))
                {
                    EnableInteraction();
                    animatorAlerter.RemoveObserver(this);
                }
                else if (additionalInfo.Equals("Outro ended"))
                {
                    this.howToCancel();
                    animatorAlerter.RemoveObserver(this);
                    this.CleanUp();
                    isMidCancel = false;
                }
            }
        }

        /// <summary>
        /// Called by the controller when a later submenu cancels back. All confirmations and
        /// cursors are reset, and fresh human cursors appear without replaying the intro, so every
        /// slot must confirm again.
        /// </summary>
        public void Deselect()
        {
            // Already being cancelled externally from this class.
            CleanUp();
            EnableInteraction();
        }

        private void CleanUp()
        {
            // Restores all four slot bits. The selections field is not cleared, because the next
            // picks overwrite it slot by slot.
            playersToConfirm = (int)Mathf.Pow(2, 4) - 1;
            for (int i = 0; i < characterSelectables.Count; i++)
            {
                characterSelectables[i].OnDeselect();
            }

            for (int i = 0; i < characterSelectableCursors.Count; i++)
            {
                if (characterSelectableCursors[i] != null)
                {
                    // Destroyed Unity objects compare equal to null, so entries already destroyed
                    // elsewhere are skipped.
                    Destroy(characterSelectableCursors[i].gameObject);
                }
            }
            characterSelectableCursors.Clear();

            for (int i = 0; i < playerUIRegions.Length; i++)
            {
                playerUIRegions[i].gameObject.SetActive(false);
            }
        }

        private void EnableInteraction()
        {
            // Human i takes slot i, and its cursor starts on the selectable with the same index.
            for (int i = 0; i < this.humanPlayers.Length; i++)
            {
                this.PrepareCursor(humanPlayers[i], i, this.setupResourcesDirectory, false);
            }
        }

        private void DisableInteraction()
        {
            // Finds every cursor under the container, AI cursors included. The tracking list is
            // left for CleanUp to clear.
            var cursors = this.brochureInteriorContainer.GetComponentsInChildren<MenuCursor>();
            for (int i = 0; i < cursors.Length; i++)
            {
                Destroy(cursors[i].gameObject);
            }
        }

        private void PrepareCursor(PlayerProfile controllingPlayer, int playerIndex, string setupResourcesDirectory, bool isAI)
        {
            GameObject menuCursorObj = ResourceLoader.Instantiate(setupResourcesDirectory + "/CharacterSelectCursor", false, brochureInteriorContainer);
            MenuCursor cursor = menuCursorObj.GetComponentOrThrow<MenuCursor>();
            // An AI cursor's cancel hides its slot's region, runs the controlling player's
            // B-button commands and destroys only itself. A human cursor's cancel backs out of the
            // whole submenu.
            Callbacks.Void howToCancel = isAI ? (Callbacks.Void)(() =>
            {
                playerUIRegions[playerIndex].gameObject.SetActive(false);
                controllingPlayer.OnBButtonHit.Execute();
                Destroy(menuCursorObj);
            }) : this.AnimateOutThenCancel;
            if (isAI)
            {
                cursor.TargetPlayerIndex = playerIndex;
            }
            // The highlight callback does nothing. The cursor starts on the selectable whose index
            // equals the slot.
            cursor.Initialize(controllingPlayer, (MenuCursor c, SelectableBase s) => { },
                              characterSelectables[playerIndex], true, howToCancel, false, isAI ? "AI" : string.Empty);

            // Make some adjustments if you're on the other side of the brochure.
            var cursorObject = menuCursorObj.GetComponentInChildren<Image>();
            // Mirrors the cursor sprite by slot: odd slots flip x, and slots 2 and 3 flip y. For
            // example, slot 3 scales by (-1, -1).
            cursorObject.transform.localScale = cursorObject.transform.localScale.MultiplyBy(playerIndex % 2 == 1 ? -1 : 1, playerIndex / 2 == 1 ? -1 : 1, 1);
            var cursorText = menuCursorObj.GetComponentInChildren<Text>();
            // The label is the abbreviation followed by the 1-based slot number.
            cursorText.text = (isAI ? "AIAbbrv" : "PlayerAbbrv") + (playerIndex + 1);
            // The label position is mirrored the same way, and its z is set to 0.
            cursorText.transform.localPosition = cursorText.transform.localPosition.MultiplyBy(playerIndex % 2 == 1 ? -1 : 1, playerIndex / 2 == 1 ? -1 : 1, 0);
            playerUIRegions[playerIndex].gameObject.SetActive(true);

            characterSelectableCursors.Add(cursor);
        }

        private void OnCharacterSelect(int playerIndex, int characterIndex, PlayerProfile.PlayerType playerType)
        {
            // Maintains the order of the character indices and AI values - not discriminating between human players or AIs.
            int mask = (7 << (playerIndex * 3)) + (3 << ((playerIndex * 2 + 12)));
            // For example, slot 2 clears 7 << 6 (bits 6 to 8) and 3 << 16 (bits 16 to 17) before
            // the new values are ORed in.
            selections &= ~mask; //clear the value in question

            // Character indices take 3 bits per player in the lowest 12 bits; the AI type takes 2 bits per player above them.
            selections |= (characterIndex << playerIndex * 3); //set the new value

            // Human maps to 0, AI_Easy to 1, AI_Medium to 2, and any other type to 3.
            int aiBit = playerType == PlayerProfile.PlayerType.Human ? 0 : playerType == PlayerProfile.PlayerType.AI_Easy ? 1 : playerType == PlayerProfile.PlayerType.AI_Medium ? 2 : 3;
            selections |= (aiBit << (playerIndex * 2 + 12)); //set the new value

            // When the last of the four bits clears, the packed selections are passed on.
            playersToConfirm &= ~(int)Mathf.Pow(2, playerIndex);
            if (playersToConfirm == 0)
            {
                howToConfirmSetting(selections);
            }
            else if (playerIndex == 0 && humanPlayers.Length < 4 || (humanPlayers.Length <= playerIndex && playerIndex < 3))
            {
                // AI cursors fill the slots after the humans one at a time, all driven by the
                // first human. With two humans, confirming slot 0 spawns an AI cursor in slot 2.
                // Confirming slot 2 then spawns slot 3. Slot 3 and slot 1 spawn nothing.
                PrepareCursor(humanPlayers[0], playerIndex == 0 ? humanPlayers.Length : (playerIndex + 1), this.setupResourcesDirectory, true);
            }

            // The region's particle object is looked up even while inactive, then turned on to
            // mark the slot as confirmed.
            playerUIRegions[playerIndex].GetComponentInChildren<ParticleSystem>(true).gameObject.SetActive(true);
            playerUIRegions[playerIndex].SetAIText(playerType);
        }

        private bool OnCharacterDeselect(int playerIndex)
        {
            // Once all slots are confirmed and the setting has been passed on, deselection is
            // refused by returning false.
            if (playersToConfirm == 0)
            {
                return false;
            }

            // Set the bit for this player again: they need to confirm once more.
            playersToConfirm |= (int)Mathf.Pow(2, playerIndex);
            playerUIRegions[playerIndex].GetComponentInChildren<ParticleSystem>(true).gameObject.SetActive(false);
            playerUIRegions[playerIndex].SetAIText(null);
            return true;
        }

        private void AnimateOutThenCancel()
        {
            // Ignores repeat cancels until the outro alert clears isMidCancel.
            if (isMidCancel)
            {
                return;
            }

            // Cursors are destroyed first, so nobody can select during the outro.
            DisableInteraction();
            this.myAnimator.SetTrigger("Cancel");
            animatorAlerter.AddObserver(this);
            this.isMidCancel = true;

            // Clean up any selected AIDifficultySubmenus as well.
            for (int i = 0; i < this.characterSelectables.Count; i++)
            {
                // Unity names instantiated objects with a "(Clone)" suffix. FindChild searches
                // only direct children.
                var aiDifficulty = this.characterSelectables[i].transform.FindChild("AIDifficultySubmenu(Clone)");
                if (aiDifficulty != null)
                {
                    Destroy(aiDifficulty.gameObject);
                }
            }
        }

        /// <summary>
        /// Runs the same animated cancel as a human cursor's cancel.
        /// </summary>
        public void ForceCancel()
        {
            this.AnimateOutThenCancel();
        }
    }
}
