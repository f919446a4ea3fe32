/*
 * Lets one player view and rebind their assigned controller from the options menu. It draws an
 * icon for each of the seven inputs and marks in red any input whose element is bound elsewhere.
 * Initialize picks the player's controller map and draws it. The menu buttons start coroutines
 * that block all players' input and wait for a held button or axis. Each capture is written into a
 * working copy of the map, and that copy is given to the player only when every requested input
 * succeeded. Static helpers load and save custom maps, keyed by device instance id, and a message
 * redraws everything after controller changes.
 */
using core;
using input;
using shared;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using player;

namespace ui.mainMenu
{
    /// <summary>
    /// One instance exists per player. DoSwap indexes allRemapControllers by player index, so that
    /// list must be ordered by player.
    /// </summary>
    public class OptionsMenuRemappingController : MonoBehaviour, IHavePlayerIndex, IReceiveMessages
    {
        [SerializeField]
        private SelectableCallback remapAllButton;
        [SerializeField]
        private SelectableCallback restoreDefaultsButton;
        [SerializeField]
        private SelectableCallback swapWithButton;
        /// <summary>
        /// Filled with every RawImage under the swap button, inactive ones included. Element 0 is
        /// shown when the swap target can move to a lower player, element 1 when it can move
        /// higher.
        /// </summary>
        private RawImage[] swapWithArrows;
        [SerializeField, Tooltip("Expected order: Left, Right, Up, Down, A, B, Pause.")]
        private SelectableCallback[] inputSelectables;
        [SerializeField, Tooltip("Expected order: Left, Right, Up, Down, A, B, Pause.")]
        private RawImage[] inputSelectableIcons;
        [SerializeField, Tooltip("If direction input is equal for all directions, the input type will be displayed here instead of at all four separately.")]
        private RawImage dirAllIcon;
        [SerializeField, Tooltip("This will output instructions for the player. E.g. \"P1, hold input for Left.\"")]
        private TextPlus instructionsText;
        [SerializeField, Tooltip("The name of the current controller will be outputted here.")]
        private TextPlus controllerNameText;
        public int playerIndex { get; private set; }

        /// <summary>
        /// Created on the first swap and reused afterwards.
        /// </summary>
        private DirectionalArraySelector<int> swapWithSelector;
        /// <summary>
        /// Seconds left for the current capture. DoRemappingForInput waits on it, and
        /// TryWaitForInput counts it down or sets it to -1 on success.
        /// </summary>
        private float remapTimeoutTimeLeft;
        /// <summary>
        /// currentMapping is the map shown and given to the player. workingMapping is the tentative
        /// copy edited during a remap; it is null outside one, and also during a full remap until
        /// the first accepted input picks a controller.
        /// </summary>
        private Rewired.ControllerMap currentMapping, workingMapping;
        /// <summary>
        /// Cursor reactivated when a remap coroutine finishes.
        /// </summary>
        private MenuCursor menuCursor;
        private Callbacks.Void alertOnRemap;
        /// <summary>
        /// Keeps CheckForConflicts from running before any map has been assigned.
        /// </summary>
        private bool hasBeenInitialized;
        private IList<OptionsMenuRemappingController> allRemapControllers;

        public void Initialize(int playerIndex, IList<OptionsMenuRemappingController> allRemapControllers, Callbacks.Void alertOnRemap)
        {
            this.playerIndex = playerIndex;
            this.allRemapControllers = allRemapControllers;
            this.alertOnRemap = alertOnRemap;

            // Each button callback receives the cursor that pressed it, which is reactivated when
            // the action ends.
            remapAllButton.Initialize(StartRemapAll);
            restoreDefaultsButton.Initialize(RestoreDefaults);
            swapWithButton.Initialize(StartSwap);
            swapWithArrows = swapWithButton.GetComponentsInChildren<RawImage>(true);

            for (int i = 0; i < (int)InputType.Num_InputTypes; ++i)
            {
                // The enum name is passed as the callback's extra argument, and StartRemapFor
                // parses it back into the InputType.
                inputSelectables[i].Initialize(StartRemapFor, null, null, null, ((InputType)i).ToString());
            }

            // currentMapping must be set before UpdateInputOutput, which draws the mapping it is
            // given.
            AssignAutomaticRemap();
            UpdateInputOutput(currentMapping);
            hasBeenInitialized = true;
        }

        public void GiveMessage(string msg)
        {
            // Rechecks which controller this player has, since it may have changed, then redraws
            // icons and conflicts.
            if (msg.Equals("InputOutput force refresh"))
            {
                AssignAutomaticRemap();
                UpdateInputOutput(currentMapping);
                HighlightConflicts(currentMapping);
            }
        }

        public void OnEnable()
        {
            Game.Instance.Messenger.Register(this);
        }

        public void OnDestroy()
        {
            Game.Instance.Messenger.Unregister(this);
        }

        /// <summary>
        /// Takes the first joystick assigned to this player, else the keyboard. The choice is
        /// recorded in hasKeyboard, which HighlightConflicts reads to decide whether this player's
        /// keyboard bindings count as conflicts.
        /// </summary>
        private void AssignAutomaticRemap()
        {
            bool foundController = false;
            for (int i = 0; i < Rewired.ReInput.controllers.joystickCount; ++i)
            {
                if (Rewired.ReInput.controllers.IsJoystickAssignedToPlayer(Rewired.ReInput.controllers.Joysticks[i].id, playerIndex))
                {
                    foundController = true;
                    currentMapping = Game.Instance.CurrentPlayers[playerIndex].rewiredPlayer.controllers.maps.GetFirstMapInCategory(Rewired.ReInput.controllers.Joysticks[i], 0);
                    Game.Instance.CurrentPlayers[playerIndex].rewiredPlayer.controllers.hasKeyboard = false;
                    break;
                }
            }
            if (!foundController)
            {
                currentMapping = Game.Instance.CurrentPlayers[playerIndex].rewiredPlayer.controllers.maps.GetFirstMapInCategory(Rewired.ReInput.controllers.Keyboard, 0);
                Game.Instance.CurrentPlayers[playerIndex].rewiredPlayer.controllers.hasKeyboard = true;
            }
        }

        /// <summary>
        /// Remaps all seven inputs in order, starting with no working map so the first accepted
        /// input chooses the controller. Every icon is blanked so only newly captured inputs
        /// appear.
        /// </summary>
        private void StartRemapAll(SelectableBase ignored, MenuCursor restoredAfterward, params string[] ignoredAsWell)
        {
            StartCoroutine(DoRemappingForInput(true, InputType.Input_Left.ToString(), InputType.Input_Right.ToString(), InputType.Input_Up.ToString(), InputType.Input_Down.ToString(), InputType.Input_ButtonA.ToString(), InputType.Input_ButtonB.ToString(), InputType.Input_ButtonPause.ToString()));
            for (int i = 0; i < (int)InputType.Num_InputTypes; ++i)
            {
                inputSelectableIcons[i].texture = ResourceLoader.GetDefaultTexture2D();
            }
            dirAllIcon.texture = ResourceLoader.GetDefaultTexture2D();
            menuCursor = restoredAfterward;
        }

        /// <summary>
        /// Parsing ignores case. For a direction, the combined icon is cleared and the four
        /// separate icons are shown again, since the new binding may no longer match the others.
        /// For example, remapping Up shows Left, Right, Up and Down individually.
        /// </summary>
        private void StartRemapFor(SelectableBase ignored, MenuCursor restoredAfterward, params string[] inputName)
        {
            InputType it = (InputType)System.Enum.Parse(typeof(InputType), inputName[0], true);
            inputSelectableIcons[(int)it].texture = ResourceLoader.GetDefaultTexture2D();
            if (it <= InputType.Input_Down)
            {
                dirAllIcon.texture = ResourceLoader.GetDefaultTexture2D();
                for (int i = (int)InputType.Input_Left; i <= (int)InputType.Input_Down; ++i)
                {
                    inputSelectableIcons[i].enabled = true;
                }
            }

            StartCoroutine(DoRemappingForInput(false, inputName[0]));
            menuCursor = restoredAfterward;
        }

        /// <summary>
        /// Uses the player's keyboard when it has no joystick, else its first joystick. Saved maps
        /// are looked up by that device's instance id, and the one GetNextAvailable returns for the
        /// current map is applied, drawn and reported. Players with no saved entry or no available
        /// map keep their current map.
        /// </summary>
        public static void TryLoadingSavedMappings(OptionsMenuRemappingController[] remapControllers)
        {
            for (int r = 0; r < remapControllers.Length; ++r)
            {
                OptionsMenuRemappingController remapController = remapControllers[r];
                Rewired.Player player = Game.Instance.CurrentPlayers[remapController.playerIndex].rewiredPlayer;
                Rewired.Controller controller = (player.controllers.joystickCount == 0) ? (Rewired.Controller)player.controllers.Keyboard : (Rewired.Controller)player.controllers.Joysticks[0];

                SavedRemapping savedMappings = Game.Instance.Save.saveData.CustomControllerMaps.ContainsKey(controller.deviceInstanceGuid.ToString()) ? Game.Instance.Save.saveData.CustomControllerMaps[controller.deviceInstanceGuid.ToString()] : null;
                if (savedMappings == null)
                {
                    continue;
                }

                Rewired.ControllerMap firstAvailableMap = savedMappings.GetNextAvailable(player.controllers.maps.GetFirstMapInCategory(controller, 0));
                if (firstAvailableMap == null)
                {
                    continue;
                }

                remapController.currentMapping = firstAvailableMap;
                Game.Instance.CurrentPlayers[remapController.playerIndex].RemapControls(remapController.currentMapping);
                remapController.UpdateInputOutput(remapController.currentMapping);
                remapController.alertOnRemap();
            }
        }

        /// <summary>
        /// Every stored entry for the devices involved is reset before any map is added. This way a
        /// later player's reset on the same device id cannot wipe a map already added for an
        /// earlier player. A save is requested after the second pass.
        /// </summary>
        public static void TrySavingMappings(OptionsMenuRemappingController[] remapControllers)
        {
            for (int r = 0; r < remapControllers.Length; ++r)
            {
                OptionsMenuRemappingController remapController = remapControllers[r];
                Rewired.Player player = Game.Instance.CurrentPlayers[remapController.playerIndex].rewiredPlayer;
                Rewired.Controller controller = (player.controllers.joystickCount == 0) ? (Rewired.Controller)player.controllers.Keyboard : (Rewired.Controller)player.controllers.Joysticks[0];

                if (Game.Instance.Save.saveData.CustomControllerMaps.ContainsKey(controller.deviceInstanceGuid.ToString()))
                {
                    Game.Instance.Save.saveData.CustomControllerMaps[controller.deviceInstanceGuid.ToString()].Reset();
                }
            }
            for (int r = 0; r < remapControllers.Length; ++r)
            {
                OptionsMenuRemappingController remapController = remapControllers[r];
                Rewired.Player player = Game.Instance.CurrentPlayers[remapController.playerIndex].rewiredPlayer;
                Rewired.Controller controller = (player.controllers.joystickCount == 0) ? (Rewired.Controller)player.controllers.Keyboard : (Rewired.Controller)player.controllers.Joysticks[0];

                Rewired.ControllerMap map = player.controllers.maps.GetFirstMapInCategory(controller, 0);
                if (map == null)
                {
                    continue;
                }

                string controllerIdString = controller.deviceInstanceGuid.ToString();
                if (!Game.Instance.Save.saveData.CustomControllerMaps.ContainsKey(controllerIdString))
                {
                    Game.Instance.Save.saveData.CustomControllerMaps.Add(controllerIdString, new SavedRemapping());
                }
                Game.Instance.Save.saveData.CustomControllerMaps[controllerIdString].AddMap(map);
            }
            Game.Instance.Save.RequestSave();
        }

        /// <summary>
        /// Runs a capture for each named action in order, stopping at the first that times out. A
        /// single remap edits a keyboard or joystick copy of currentMapping, so the player's
        /// controls stay unchanged until every capture succeeds. A full remap starts from null, so
        /// AssignInputMapping builds a cleared map for whichever controller is pressed first.
        /// </summary>
        private IEnumerator DoRemappingForInput(bool isFullRemapping, params string[] actionNames)
        {
            if (!isFullRemapping && currentMapping != null)
            {
                if (currentMapping.controllerType == Rewired.ControllerType.Keyboard)
                {
                    workingMapping = new Rewired.KeyboardMap(currentMapping as Rewired.KeyboardMap);
                }
                else
                {
                    workingMapping = new Rewired.JoystickMap(currentMapping as Rewired.JoystickMap);
                }
            }
            else
            {
                workingMapping = null;
            }

            for (int i = 0; i < Game.Instance.CurrentPlayers.Count; ++i)
            {
                // Blocks every player's game input for an unbounded time while capturing; the
                // finally block unblocks them.
                Game.Instance.CurrentPlayers[i].BlockAllInputFor(float.MaxValue);
            }

            try
            {
                bool didAllRemapsSucceed = true;
                for (int i = 0; i < actionNames.Length; ++i)
                {
                    string actionName = actionNames[i];
                    System.Text.StringBuilder instructionString = new System.Text.StringBuilder();
                    instructionString.Append(string.Format("Options_RemapInstruction {1}...", playerIndex + 1, actionName));

                    remapTimeoutTimeLeft = 6f;
                    bool didRemapSucceed = false;
                    // The capture runs as its own coroutine and reports through the lambda. This
                    // loop only draws the countdown until TryWaitForInput counts
                    // remapTimeoutTimeLeft down to zero or sets it to -1 on success.
                    Coroutine remapCoroutine = StartCoroutine(TryWaitForInput(actionName, (didSucceed) => didRemapSucceed = didSucceed));
                    while (remapTimeoutTimeLeft > 0f)
                    {
                        // The countdown is appended as "(n)" and cut off again after drawing. The
                        // timeout starts at 6 and the cast truncates, so n is one digit and the
                        // suffix is three characters: at 4.7 seconds the text ends in "(4)".
                        instructionString.Append(string.Format("({0})", (int)remapTimeoutTimeLeft));
                        instructionsText.text = instructionString.ToString();
                        instructionString.Remove(instructionString.Length - 3, 3);
                        yield return null;
                    }
                    // Stops the capture if the timeout ended this loop while it was still waiting.
                    StopCoroutine(remapCoroutine);
                    instructionsText.text = string.Empty;
                    if (!didRemapSucceed)
                    {
                        didAllRemapsSucceed = false;
                        break;
                    }

                    // Redraws after each capture so progress shows while later inputs are still
                    // pending.
                    UpdateInputOutput(workingMapping);
                    HighlightConflicts(workingMapping);
                }

                // On a timeout nothing is committed: currentMapping stays as it was and the
                // display is redrawn from it below.
                if (didAllRemapsSucceed)
                {
                    currentMapping = workingMapping;
                    Game.Instance.CurrentPlayers[playerIndex].RemapControls(currentMapping);
                    // Waits one frame before the finally block unblocks input.
                    yield return null;
                }
            }
            finally
            {
                // Runs when the loop finishes or breaks on a timeout, restoring every player's
                // input and the menu cursor.
                for (int i = 0; i < Game.Instance.CurrentPlayers.Count; ++i)
                {
                    Game.Instance.CurrentPlayers[i].UnblockInputNow();
                }
                menuCursor.gameObject.SetActive(true);
            }

            workingMapping = null;
            UpdateInputOutput(currentMapping);
            alertOnRemap();
        }

        /// <summary>
        /// Polls every joystick and the keyboard for newly pressed elements, or only the working
        /// map's controller once that map exists. Each pressed element is tracked until one is held
        /// longer than 0.8 seconds, and that element is bound to the action. Releasing a tracked
        /// element drops it. The timeout counts down only on frames when nothing is held.
        /// </summary>
        private IEnumerator TryWaitForInput(string actionName, Callbacks.VBool howToSetSuccess)
        {
            float holdTimeToAccept = 0.8f;
            yield return null; // Don't immediately catch input when selecting "Remap All".

            // A null joystick result is replaced by an empty array before the keyboard is added.
            List<Rewired.Controller> controllers = new List<Rewired.Controller>(Rewired.ReInput.controllers.GetControllers(Rewired.ControllerType.Joystick) ?? new Rewired.Controller[0]);
            controllers.AddRange(Rewired.ReInput.controllers.GetControllers(Rewired.ControllerType.Keyboard));
            List<Rewired.ControllerPollingInfo> buttonDowns = new List<Rewired.ControllerPollingInfo>();
            while (remapTimeoutTimeLeft > 0f)
            {
                for (int i = 0; i < controllers.Count; ++i)
                {
                    // Once a working map exists, only its controller is polled, so a single remap
                    // and the later steps of a full remap stay on one device.
                    if (workingMapping != null && !(controllers[i].Equals(workingMapping.controller)))
                    {
                        continue;
                    }

                    IEnumerable<Rewired.ControllerPollingInfo> downs = controllers[i].PollForAllElementsDown();
                    foreach (Rewired.ControllerPollingInfo down in downs)
                    {
                        // Each element is tracked once, keyed by element id and controller id.
                        if (down.success && buttonDowns.Where(bd => bd.elementIdentifierId == down.elementIdentifierId && bd.controllerId == down.controllerId).Count() == 0)
                        {
                            // Escape is never accepted as a binding.
                            if (down.controllerType == Rewired.ControllerType.Keyboard && down.keyboardKey == KeyCode.Escape)
                            {
                                continue;
                            }
                            // An axis already active for more than 0.1 seconds when first seen was
                            // held before the capture began, so it is ignored.
                            if (down.elementType == Rewired.ControllerElementType.Axis
                                && down.controller is Rewired.ControllerWithAxes && (down.controller as Rewired.ControllerWithAxes).GetAxisTimeActiveById(down.elementIdentifierId) > 0.1f)
                            {
                                continue;
                            }
                            buttonDowns.Add(down);
                        }
                    }
                }

                // Iterates backwards so RemoveAt skips nothing. An axis counts as released once
                // its inactive time is positive, a button once it reads up. The first element
                // still held past holdTimeToAccept is accepted.
                for (int i = buttonDowns.Count - 1; i >= 0; --i)
                {
                    Rewired.ControllerPollingInfo bd = buttonDowns[i];
                    bool ridsMe = false;
                    bool holdIsUsable = false;
                    if (bd.controller is Rewired.ControllerWithAxes && bd.elementType == Rewired.ControllerElementType.Axis)
                    {
                        Rewired.ControllerWithAxes cwa = bd.controller as Rewired.ControllerWithAxes;
                        if (cwa.GetAxisTimeInactiveById(bd.elementIdentifierId) > 0)
                        {
                            ridsMe = true;
                        }
                        else if (cwa.GetAxisTimeActiveById(bd.elementIdentifierId) > holdTimeToAccept)
                        {
                            holdIsUsable = true;
                        }
                    }
                    else
                    {
                        if (!bd.controller.GetButtonById(bd.elementIdentifierId))
                        {
                            ridsMe = true;
                        }
                        else if (bd.controller.GetButtonTimePressedById(bd.elementIdentifierId) > holdTimeToAccept)
                        {
                            holdIsUsable = true;
                        }
                    }

                    if (ridsMe)
                    {
                        buttonDowns.RemoveAt(i);
                    }
                    else if (holdIsUsable)
                    {
                        AssignInputMapping(actionName, bd);
                        // Makes the waiting loop in DoRemappingForInput end on its next frame.
                        remapTimeoutTimeLeft = -1;
                        howToSetSuccess(true);
                        yield break;
                    }
                }

                // While anything is held the timeout is frozen, so a slow hold is not cut off.
                if (buttonDowns.Count == 0)
                {
                    remapTimeoutTimeLeft -= time.Time.deltaTime;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Writes the captured element into workingMapping for the action. Left and Down bind to
        /// the negative pole of their shared action and all other inputs to the positive pole. The
        /// element's range is Full for buttons and otherwise follows the pressed axis pole, so
        /// pushing a stick left gives Negative.
        /// </summary>
        private void AssignInputMapping(string actionName, Rewired.ControllerPollingInfo selectedInput)
        {
            InputType inputType = (InputType)System.Enum.Parse(typeof(InputType), actionName);
            int actionId = GetActionIdFor(inputType);
            Rewired.Pole pole = inputType == InputType.Input_Left || inputType == InputType.Input_Down ? Rewired.Pole.Negative : Rewired.Pole.Positive;

            Rewired.AxisRange axisRange;
            if (selectedInput.elementType == Rewired.ControllerElementType.Button)
            {
                axisRange = Rewired.AxisRange.Full;
            }
            else if (selectedInput.axisPole == Rewired.Pole.Negative)
            {
                axisRange = Rewired.AxisRange.Negative;
            }
            else if (selectedInput.axisPole == Rewired.Pole.Positive)
            {
                axisRange = Rewired.AxisRange.Positive;
            }
            else
            {
                axisRange = Rewired.AxisRange.Full;
            }

            // No working map means a full remap: a copy of the pressed controller's existing map
            // is made and emptied, so only inputs captured in this run remain. A joystick this
            // player does not own is added just long enough to fetch its map, then removed again.
            if (workingMapping == null)
            {
                if (selectedInput.controllerType == Rewired.ControllerType.Joystick)
                {
                    Rewired.Player player = Game.Instance.CurrentPlayers[playerIndex].rewiredPlayer;
                    Rewired.Joystick joystick = Rewired.ReInput.controllers.GetController(Rewired.ControllerType.Joystick, selectedInput.controllerId) as Rewired.Joystick;
                    bool didAlreadyContainController = player.controllers.ContainsController(joystick);
                    if (!didAlreadyContainController)
                    {
                        player.controllers.AddController(joystick, false);
                    }
                    Rewired.ControllerMap existingMap = player.controllers.maps.GetFirstMapInCategory(selectedInput.controllerType, selectedInput.controllerId, 0);
                    workingMapping = new Rewired.JoystickMap(existingMap as Rewired.JoystickMap);
                    if (!didAlreadyContainController)
                    {
                        player.controllers.RemoveController(joystick);
                    }
                }
                else
                {
                    Rewired.ControllerMap existingMap = Game.Instance.CurrentPlayers[playerIndex].rewiredPlayer.controllers.maps.GetFirstMapInCategory(selectedInput.controllerType, selectedInput.controllerId, 0);
                    workingMapping = new Rewired.KeyboardMap(existingMap as Rewired.KeyboardMap);
                }
                workingMapping.ClearElementMaps();
            }

            Rewired.ElementAssignment action = new Rewired.ElementAssignment(selectedInput.controllerType, selectedInput.elementType, selectedInput.elementIdentifierId, axisRange, selectedInput.keyboardKey, Rewired.ModifierKeyFlags.None, actionId, pole, false);
            // If the action and pole already have an element map, its id is reused so the
            // assignment replaces that binding instead of adding a second one.
            Rewired.ActionElementMap alreadyExistingMap = workingMapping.GetFirstElementMapMatch(aem => aem.actionId == actionId && aem.axisContribution == pole);
            if (alreadyExistingMap != null)
            {
                action.elementMapId = alreadyExistingMap.id;
            }
            workingMapping.ReplaceOrCreateElementMap(action);
        }

        private void StartSwap(SelectableBase ignored, MenuCursor restoredAfterward, params string[] alsoIgnored)
        {
            // Builds the player picker once. The label callback shows the target as player i + 1,
            // and the arrows show whether the value can move lower or higher: at 0 only the second
            // arrow is on, at 3 only the first. Confirming swaps and then reactivates the cursor.
            if (swapWithSelector == null)
            {
                swapWithSelector = new DirectionalArraySelector<int>();
                var swapOptions = new DirectionalArraySelector<int>.ContentsList<int>
                {
                    Contents = new List<int> { 0, 1, 2, 3 }
                };
                swapWithSelector.Initialize(Vector2.right, Game.Instance.MenuPlayer.OnAButtonHit, Game.Instance.MenuPlayer.SendVertAndHorizInput, swapOptions, 
                    (i) =>
                    {
                        swapWithButton.GetComponentInChildren<TextPlus>().text = "Options_RemapSwap2 PlayerAbbrv" + (i + 1) + "Options_RemapSwap3";
                        swapWithArrows[0].enabled = i > swapOptions.Contents[0];
                        swapWithArrows[1].enabled = i < swapOptions.Contents[swapOptions.Contents.Count - 1];
                    }, (i) => 
                    {
                        DoSwap(i);
                        restoredAfterward.gameObject.SetActive(true);
                    });
            }
            swapWithSelector.EnableInput();
        }

        private void DoSwap(int targetPlayer)
        {
            // Resets the button to its idle label with both arrows off and swaps the two players'
            // controllers. It then redraws icons and conflicts for this controller and for the
            // target's.
            swapWithSelector.DisableInput();
            swapWithButton.GetComponentInChildren<TextPlus>().text = "Options_RemapSwap1";
            swapWithArrows[0].enabled = false;
            swapWithArrows[1].enabled = false;
            PlayerProfile.SwapControllers(playerIndex, targetPlayer);
            var otherController = allRemapControllers[targetPlayer];

            UpdateInputOutput(currentMapping);
            HighlightConflicts(currentMapping);
            otherController.UpdateInputOutput(otherController.currentMapping);
            otherController.HighlightConflicts(otherController.currentMapping);
        }

        /// <summary>
        /// Finds each input's element map by its descriptive action name and draws its icon, adding
        /// a direction overlay when the icon info supplies one. If all four directions are bound,
        /// share Left's shared icon, and each has an element name ending in its own direction, the
        /// four icons are hidden and the shared icon is shown once instead.
        /// </summary>
        private void UpdateInputOutput(Rewired.ControllerMap mapping)
        {
            bool allInputsEqual = true;
            ControllerIconLookup.IconInfo leftIconInfo = new ControllerIconLookup.IconInfo();
            for (InputType type = InputType.Input_Left; type < InputType.Num_InputTypes; ++type)
            {
                Rewired.ActionElementMap aem = mapping != null ? mapping.GetFirstElementMapMatch(aem_ => aem_.actionDescriptiveName.Equals(GetActionNameFor(type))) : null;
                if (aem != null)
                {
                    ControllerIconLookup.IconInfo iconInfo = GetIconInfo(mapping, aem);
                    if (!string.IsNullOrEmpty(iconInfo.AdditionalIcon))
                    {
                        iconInfo.Icon = CompositeInputIconGenerator.AddDirectionToTexture(iconInfo.AdditionalIcon, iconInfo.Icon);
                    }
                    inputSelectableIcons[(int)type].texture = iconInfo.Icon;

                    if (type == InputType.Input_Left)
                    {
                        leftIconInfo = iconInfo;
                    }

                    if (type <= InputType.Input_Down)
                    {
                        allInputsEqual = allInputsEqual
                            && iconInfo.SharedIcon != null
                            && iconInfo.SharedIcon.Equals(leftIconInfo.SharedIcon)
                            && aem.elementIdentifierName.EndsWith(type == InputType.Input_Left ? "Left" : type == InputType.Input_Right ? "Right" : type == InputType.Input_Up ? "Up" : type == InputType.Input_Down ? "Down" : "WHOOPS");
                    }
                }
                else if (type <= InputType.Input_Down)
                {
                    // A missing direction binding always prevents the combined icon.
                    allInputsEqual = false;
                }
            }
            for (InputType type = InputType.Input_Left; type <= InputType.Input_Down; ++type)
            {
                inputSelectableIcons[(int)type].enabled = !allInputsEqual;
            }
            dirAllIcon.enabled = allInputsEqual;
            // Assigned even while hidden; if Left is unbound this comes from a default IconInfo.
            dirAllIcon.texture = leftIconInfo.SharedIcon;

            // The controller name is only shown when there is a mapping.
            if (mapping != null)
            {
                controllerNameText.text = string.Format("Options_Controller: {0} {1}"
                    , mapping.controller.name
                    , mapping.controllerType == Rewired.ControllerType.Joystick ? "(" + (mapping.controllerId + 1) + ")" : string.Empty);
            }
        }

        private static ControllerIconLookup.IconInfo GetIconInfo(Rewired.ControllerMap mapping, Rewired.ActionElementMap inputElementMap)
        {
            var iconInfo = new ControllerIconLookup.IconInfo(null, null, null, null);
            // Keyboard and joystick icons are looked up separately, joysticks by hardware id.
            iconInfo = ControllerIconLookup.GetIconsFor(mapping.controllerType == Rewired.ControllerType.Keyboard, mapping.hardwareGuid.ToString(), inputElementMap);
            return iconInfo;
        }

        /// <summary>
        /// Checks the working map while a remap is in progress, otherwise the current one. Returns
        /// false before Initialize.
        /// </summary>
        public bool CheckForConflicts()
        {
            if (hasBeenInitialized)
            {
                return HighlightConflicts(workingMapping ?? currentMapping);
            }
            return false;
        }

        /// <summary>
        /// For each bound input, gathers every player's element maps that target the same element.
        /// For this player, entries equal to the input's own entry are skipped so a binding does
        /// not conflict with itself. A keyboard map counts only when its player uses the keyboard.
        /// Any other match turns the icon red, and a direction conflict also reddens the combined
        /// icon.
        /// </summary>
        private bool HighlightConflicts(Rewired.ControllerMap mapping)
        {
            bool foundConflict = false;
            dirAllIcon.color = Color.white;
            for (InputType type = InputType.Input_Left; type < InputType.Num_InputTypes; ++type)
            {
                Rewired.ActionElementMap aem = mapping != null ? mapping.GetFirstElementMapMatch(aem_ => aem_.actionDescriptiveName.Equals(GetActionNameFor(type))) : null;
                if (aem == null)
                {
                    continue;
                }

                // Colors are reset only for bound inputs; unbound icons keep their previous color.
                inputSelectableIcons[(int)type].color = Color.white;

                bool localConflict = false;
                List<Rewired.ActionElementMap> maps = new List<Rewired.ActionElementMap>();
                for (int i = 0; i < Rewired.ReInput.players.playerCount; ++i)
                {
                    bool isCurrentPlayer = i == Game.Instance.CurrentPlayers[playerIndex].rewiredPlayer.id;
                    maps.Clear();
                    Rewired.ReInput.players.Players[i].controllers.maps.GetElementMapsWithElementTarget(aem, true, maps);
                    SavedRemapping.SavedRemappingEntry inputEntry = new SavedRemapping.SavedRemappingEntry(aem);
                    for (int mappingIndex = 0; mappingIndex < maps.Count; ++mappingIndex)
                    {
                        if (isCurrentPlayer)
                        {
                            SavedRemapping.SavedRemappingEntry mapEntry = new SavedRemapping.SavedRemappingEntry(maps[mappingIndex]);
                            if (inputEntry.Equals(mapEntry))
                            {
                                continue;
                            }
                        }
                        if (maps[mappingIndex].controllerMap.controllerType != Rewired.ControllerType.Keyboard || Rewired.ReInput.players.Players[i].controllers.hasKeyboard)
                        {
                            localConflict = true;
                        }
                    }
                }

                if (localConflict)
                {
                    inputSelectableIcons[(int)type].color = Color.red;
                    foundConflict = true;
                    if (type <= InputType.Input_Down)
                    {
                        dirAllIcon.color = Color.red;
                    }
                }
            }

            return foundConflict;
        }

        private void RestoreDefaults(SelectableBase ignored, MenuCursor getsReenabled, params string[] ignoredAsWell)
        {
            // The cursor is reactivated before the null check, so it returns even when there is no
            // map. Defaults are loaded for the whole controller type, then this player's map for
            // the same controller is fetched again and enabled.
            getsReenabled.gameObject.SetActive(true);
            if (currentMapping == null) //How do you restore defaults when there's no controller?
            {
                return;
            }

            Game.Instance.CurrentPlayers[playerIndex].rewiredPlayer.controllers.maps.LoadDefaultMaps(currentMapping.controllerType);
            currentMapping = Game.Instance.CurrentPlayers[playerIndex].rewiredPlayer.controllers.maps.GetFirstMapInCategory(currentMapping.controllerType, currentMapping.controllerId, 0);
            currentMapping.enabled = true;

            UpdateInputOutput(currentMapping);
            HighlightConflicts(currentMapping);
            alertOnRemap();
        }

        /// <summary>
        /// Left and Right share action 0 and Up and Down share action 1; AssignInputMapping tells
        /// them apart by pole. A is 2, B is 3, and any other input is 4.
        /// </summary>
        private static int GetActionIdFor(InputType inputType)
        {
            return inputType == InputType.Input_ButtonA ? 2
                : (inputType == InputType.Input_ButtonB ? 3
                : (inputType == InputType.Input_Left ? 0
                : (inputType == InputType.Input_Right ? 0
                : (inputType == InputType.Input_Up ? 1
                : (inputType == InputType.Input_Down ? 1
                : 4)))));
        }

        /// <summary>
        /// UpdateInputOutput and HighlightConflicts find element maps by these names, so they must
        /// equal the actions' descriptive names.
        /// </summary>
        private static string GetActionNameFor(InputType inputType)
        {
            return inputType == InputType.Input_ButtonA ? "A Button" : (inputType == InputType.Input_ButtonB ? "B Button" : (inputType == InputType.Input_Left ? "Left"
                : (inputType == InputType.Input_Right ? "Right" : (inputType == InputType.Input_Up ? "Up" : (inputType == InputType.Input_Down ? "Down" : "Pause Button")))));
        }
    }
}
