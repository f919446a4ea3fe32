/*
 * A generic submenu that lets the menu player scroll left and right through strings loaded from a
 * YAML resource and confirm one as an integer setting. Initialize wires a DirectionalArraySelector
 * to the first profile's A button and directional input, and builds a cancel command for that
 * profile's B-button stack. Display registers the command and enables input, either at once or
 * after the animator's intro alert. hasReceivedInput acts as a lock: it is true until the submenu
 * is shown and again after a confirm or cancel, so repeated presses are ignored. Subclasses extend
 * behavior through the virtual _Extra hooks and OnDisplayChange.
 */
using System;
using core;
using core.command;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using shared;
using player;

namespace ui.mainMenu
{
    /// <summary>
    /// NOTE: Make sure your string resources are uppercase, or you'll have issues translating them (in the arrow region).
    /// </summary>
    public class SetupSubmenuDirectional : MonoBehaviour, IDisposable, ISetupSubmenu, IObserver
    {
        protected DirectionalArraySelector<string> textSelector;
        protected DirectionalArraySelector<string>.ContentsList<string> contents;

        [SerializeField]
        protected Text textSelectionOutput;

        [SerializeField, Tooltip("These will be hidden when at either end of the contents.")]
        protected RectTransform arrowNegative;
        [SerializeField, Tooltip("These will be hidden when at either end of the contents.")]
        protected RectTransform arrowPositive;

        /// <summary>
        /// Pushed onto the B-button stack while this submenu accepts input, and removed on confirm,
        /// cancel or dispose.
        /// </summary>
        private ICommand cancelCommand;
        private CommandStack cancelInputStack;
        protected Callbacks.VInt howToConfirmSetting;
        private Callbacks.Void howToCancel;

        private bool hasBeenInitialized;
        [SerializeField]
        private Animator myAnimator;

        [SerializeField, Tooltip("Receives alerts when animations end. Optional.")]
        private AnimatorAlerter animatorAlerter;
        private bool hasReceivedInput; // Prevent double-input after entering a submenu. Or input during setup when the SetupMenuController may not received user input intented for the submenu, since there's no ordering guarantee.

        [SerializeField, Tooltip("By default, all directional submenus will play the default SFX. Opt out of them if needed.")]
        private bool shouldPlaySFXHighlight = true;
        [SerializeField, Tooltip("By default, all directional submenus will play the default SFX. Opt out of them if needed.")]
        private bool shouldPlaySFXSelect = true;
        [SerializeField, Tooltip("By default, all directional submenus will play the default SFX. Opt out of them if needed.")]
        private bool shouldPlaySFXCancel = true;

        /// <summary>
        /// Should be safe to reinitialize this after creating it (even though it is disposable).
        /// </summary>
        public virtual void Initialize(string settingYamlResourcesPath, Callbacks.VInt howToConfirmSetting, Callbacks.Void howToCancel, params PlayerProfile[] p1)
        {
            // Repeated calls return early, so the callbacks and loaded contents stay as first set.
            if (this.hasBeenInitialized)
            {
                return;
            }

            this.howToConfirmSetting = howToConfirmSetting;
            this.howToCancel = howToCancel;

            this.contents = YamlHandler.LoadYamlResource<DirectionalArraySelector<string>.ContentsList<string>>(settingYamlResourcesPath);
            this.textSelector = new DirectionalArraySelector<string>();
            // Needs at least one profile: the selector reads and confirms through p1[0]'s input
            // and A button.
            this.textSelector.Initialize(Vector2.right, p1[0].OnAButtonHit, p1[0].SendVertAndHorizInput, this.contents,
                                    this.OnDisplayChange, this.OnSelection, true);

            // The cancel command is only built here. Display adds it to the B-button stack.
            this.cancelCommand = new ExecuteCommandPausable(this.AnimateOutThenCancel);
            this.cancelInputStack = p1[0].OnBButtonHit;

            this.arrowNegative.gameObject.SetActive(false);
            this.arrowPositive.gameObject.SetActive(false);
            // Starts locked, so nothing is accepted before Display.
            this.hasReceivedInput = true;

            this.hasBeenInitialized = true;
        }

        // False if uninitialized at this submenus own abstraction level.
        private bool hasBeenDisposed;
        /// <summary>
        /// Unregisters the cancel command and disposes the selector at most once, and only after
        /// Initialize has run.
        /// </summary>
        public void Dispose()
        {
            if (!this.hasBeenDisposed && this.hasBeenInitialized)
            {
                cancelInputStack.Remove(cancelCommand);
                this.textSelector.Dispose();

                this.hasBeenDisposed = true;
            }
        }

        protected virtual void OnDestroy_Extra()
        {

        }

        /// <summary>
        /// Unity calls this when the object is destroyed. Disposal happens before the subclass
        /// hook.
        /// </summary>
        public void OnDestroy()
        {
            this.Dispose();
            this.OnDestroy_Extra();
        }

        protected virtual void Display_Extra()
        {

        }

        public void Display()
        {
            // Maintained indefinitely once here.
            this.hasReceivedInput = false;
            // Display and Deselect each add the cancel command again after a confirm or cancel
            // removed it.
            cancelInputStack.Add(cancelCommand);

            // With an alerter, input waits for the "Intro ended" alert. Without one, it starts
            // immediately.
            if (this.animatorAlerter != null)
            {
                this.animatorAlerter.AddObserver(this);
            }
            else
            {
                textSelector.EnableInput();
            }

            if (this.myAnimator != null)
            {
                this.myAnimator.SetTrigger("Display");
            }

            Display_Extra();
        }

        public void Deselect()
        {
            // Called by the controller when the next submenu cancels back. This submenu is still
            // on screen, so input and cancel are re-armed and the lock is released without any
            // animation.
            this.textSelector.EnableInput();
            this.cancelInputStack.Add(cancelCommand);
            this.hasReceivedInput = false;
        }

        protected virtual void OnDisplayChange(string selection)
        {
            // Will print once before init, needed for determining display length.
            if (hasBeenInitialized)
            {
                // Each arrow is hidden when the highlighted string equals the first or last entry
                // in contents.
                this.arrowNegative.gameObject.SetActive(!selection.Equals(this.contents.Contents[0]));
                this.arrowPositive.gameObject.SetActive(!selection.Equals(this.contents.Contents[this.contents.Contents.Count - 1]));

                // The highlight sound plays only on a real change from non-empty text, which skips
                // the very first assignment.
                if (shouldPlaySFXHighlight && !this.textSelectionOutput.text.Equals(selection) && !String.IsNullOrEmpty(this.textSelectionOutput.text))
                {
                    Game.Instance.Messenger.SendMessage("Play Menu SFX Highlight");
                }
            }
            textSelectionOutput.text = selection;
        }

        private void OnSelection(string selection)
        {
            if (this.hasReceivedInput)
            {
                return;
            }

            int val;
            bool convertedToInteger = false;
            // A selection is tried in three ways, in order. An integer string passes its parsed
            // value. The "∞" symbol passes the fixed value -12345. Any other string passes its
            // index in contents, so with contents EASY and HARD, "HARD" passes 1.
            if (int.TryParse(selection, out val)) // Integer
            {
                howToConfirmSetting.Invoke(val);
                convertedToInteger = true;
            }
            else if (selection == "∞") // Infinity
            {
                howToConfirmSetting.Invoke(-12345);
                convertedToInteger = true;
            }
            // Arbitrary built-in string resources.
            else if (this.contents.Contents.Contains(selection))
            {
                howToConfirmSetting.Invoke(this.contents.Contents.IndexOf(selection));
                convertedToInteger = true;
            }

            if (convertedToInteger)
            {
                // The confirm callback has already run at this point, and the controller advances
                // synchronously, before these lines lock this submenu.
                cancelInputStack.Remove(cancelCommand);
                this.arrowNegative.gameObject.SetActive(false);
                this.arrowPositive.gameObject.SetActive(false);
                this.hasReceivedInput = true;
            }
            else
            {
                core.Logger.Warning(string.Format("SetupSubmenuDirectional couldn't get an integer out of selecton string \"{0}\"", selection));
            }

            // The select sound plays even when the string could not be converted.
            if (shouldPlaySFXSelect)
            {
                Game.Instance.Messenger.SendMessage("Play Menu SFX Select");
            }

            // The subclass hook runs whether or not conversion succeeded.
            OnSelection_Extra(selection);
        }

        protected virtual void OnSelection_Extra(string selection)
        {

        }

        private void AnimateOutThenCancel()
        {
            // A locked submenu, either not yet shown or already confirmed or cancelled, ignores
            // cancel.
            if (this.hasReceivedInput)
            {
                return;
            }

            if (shouldPlaySFXCancel)
            {
                Game.Instance.Messenger.SendMessage("Play Menu SFX Cancel");
            }

            this.arrowNegative.gameObject.SetActive(false);
            this.arrowPositive.gameObject.SetActive(false);
            this.hasReceivedInput = true;
            // With no alerter, cancelling takes effect at once. Otherwise the outro plays with
            // input disabled, and Cancel waits for the "Outro ended" alert.
            if (this.animatorAlerter == null)
            {
                this.Cancel();
                return;
            }

            this.myAnimator.SetTrigger("Cancel");
            this.textSelector.DisableInput();

            this.animatorAlerter.AddObserver(this);
        }

        public void Alert(IObservable observee, string additionalInfo)
        {
            if (observee.Equals(animatorAlerter))
            {
                // The lock state separates the cases: the intro enables input only while unlocked,
                // and the outro finishes only a cancel that has already locked the submenu.
                if (additionalInfo.Equals("Intro ended") && !this.hasReceivedInput)
                {
                    textSelector.EnableInput();
                    animatorAlerter.RemoveObserver(this);
                }
                else if (additionalInfo.Equals("Outro ended") && this.hasReceivedInput)
                {
                    this.Cancel();
                    animatorAlerter.RemoveObserver(this);
                }
            }
        }

        /// <summary>
        /// Leaves this submenu inert before handing control back, so the controller's cancel
        /// callback can unwind to the earlier submenu.
        /// </summary>
        private void Cancel()
        {
            cancelInputStack.Remove(cancelCommand);
            this.textSelector.DisableInput();
            this.howToCancel();
        }

        public void ForceCancel()
        {
            // Runs the same animated cancel as a B-button press, and is ignored while locked.
            this.AnimateOutThenCancel();
        }
    }
}
