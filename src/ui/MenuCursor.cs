/*
 * Moves a per-player highlight between SelectableBase neighbors using the player's stick, A and
 * optional B input, independent of the engine's event system. Initialize stores the callbacks,
 * highlights the starting element and builds commands that EnableInput adds to the player
 * profile's input lists. Disabling or destroying the object removes them through Dispose, and
 * re-enabling adds them back. A cursor that deactivates itself on select or cancel therefore stops
 * listening until something reactivates it. After each EnableInput, highlight, select and cancel
 * are ignored for a few frames.
 */
using core;
using core.command;
using player;
using shared;
using shared.initialize;
using System;
using time;
using UnityEngine;

namespace ui {

    /// <summary>
    /// Used as an effective 2d pointer to indicate UI selection, independent of the underlying engine's EventSystem ability.
    /// Selectables should be provided to this menu as part of its initialization, and then it'll display a pointer
    /// at the initial entry point and allow you to navigate with the directional keys.
    /// </summary>
    public sealed class MenuCursor : MonoBehaviour, IHavePlayerIndex {

        public delegate void Select(MenuCursor thisCursor, SelectableBase selectedElement);
        /// <summary>
        /// Called before the element's own OnSelect, while the cursor is already inactive.
        /// </summary>
        private Select onSelect;

        private Callbacks.Void onCancel;

        private PlayerProfile controllingPlayer = null;
        private ICommand<float> directionalInputCommand = null;
        private ICommand selectInputCommand = null;
        private ICommand selectReleasedCommand = null;
        private ICommand cancelInputCommand = null;
        private MenuCursor parentMenu = null;

        private string[] paramsForSelectedElement;

        private bool canCancel = false;
        /// <summary>
        /// Null until the first Initialize, so OnEnable before that does nothing; false means the
        /// commands are not currently registered.
        /// </summary>
        private bool? isEnabled = null;
        private bool canPause = false;
        private bool canRelease = false;
        /// <summary>
        /// -1 means unset; Initialize fills it from the controlling player only while it is still
        /// -1, so a value set beforehand survives.
        /// </summary>
        private int targetPlayerIndex = -1;
        /// <summary>
        /// Set to 3 by EnableInput and counted down in LateUpdate; input is ignored while it is
        /// above zero.
        /// </summary>
        private int ignoreFirstFewFrames = 0;

        [SerializeField]
        [Tooltip("By default, all MenuCursors will play the default SFX. Opt out of them if needed.")]
        private bool shouldPlaySFXHighlight = true;
        [SerializeField]
        [Tooltip("By default, all MenuCursors will play the default SFX. Opt out of them if needed.")]
        private bool shouldPlaySFXSelect = true;
        [SerializeField]
        [Tooltip("By default, all MenuCursors will play the default SFX. Opt out of them if needed.")]
        private bool shouldPlaySFXCancel = true;

        [SerializeField]
        [Tooltip("Use to override the default angle tolerance, if non-zero.")]
        private float angleTolerance = 0f;

        public int playerIndex {
            get {
                return controllingPlayer != null ? controllingPlayer.PlayerIndex : -1;
            }
        }

        public int TargetPlayerIndex {
            get {
                return targetPlayerIndex;
            }

            set {
                targetPlayerIndex = value;
            }
        }

        /// <summary>
        /// The direction that last moved the cursor; it is cleared when the stick returns inside
        /// the dead zone.
        /// </summary>
        private Vector2? previouslyUsedInput = null;

        public SelectableBase currentlyOverElement { get; private set; }

        /// <summary>
        /// Starts true so the first Initialize's Dispose touches nothing while the profile is still
        /// null.
        /// </summary>
        private bool hasBeenDisposed = true;

        public void Initialize(PlayerProfile controllingPlayer, Select onSelection, SelectableBase initiallyOverElement,
                               bool canCancel = false, Callbacks.Void onCancelled = null, bool canPause = false, params string[] paramsForSelectedElement) {
            // Removes commands left from any earlier Initialize before new ones replace them.
            Dispose();

            this.controllingPlayer = controllingPlayer;
            if(targetPlayerIndex == -1) {
                targetPlayerIndex = controllingPlayer.PlayerIndex;
            }

            this.onSelect = onSelection;
            this.onCancel = onCancelled;

            if(initiallyOverElement != null) {
                // Runs before EnableInput sets the frame counter, so this call's own skip does not
                // block the starting highlight.
                ChangeHighlight( initiallyOverElement );
            }

            this.paramsForSelectedElement = paramsForSelectedElement;

            // The handler reads two values, taking index 1 as x and index 0 as y.
            this.directionalInputCommand = new ExecuteWithArgsCommand<float>( 2, new ExecuteWithArgsCommand<float>.ThingToExecute( ReceiveDirectionalInput ) );
            this.selectInputCommand = canPause ?
                                      (ICommand)new ExecuteCommandPausable( new ExecuteCommand.DoOnInput( OnSelectInput ) ) :
                                      (ICommand)new ExecuteCommand( new ExecuteCommand.DoOnInput( OnSelectInput ) );
            this.selectReleasedCommand = canPause ?
                                      (ICommand)new ExecuteCommandPausable( new ExecuteCommand.DoOnInput( OnSelectReleased ) ) :
                                      (ICommand)new ExecuteCommand( new ExecuteCommand.DoOnInput( OnSelectReleased ) );
            if(canCancel) {
                this.cancelInputCommand = canPause ?
                                          (ICommand)new ExecuteCommandPausable( new ExecuteCommand.DoOnInput( OnCancelInput ) ) :
                                          (ICommand)new ExecuteCommand( new ExecuteCommand.DoOnInput( OnCancelInput ) );
            }

            this.canCancel = canCancel;
            this.canPause = canPause;

            isEnabled = false;
            hasBeenDisposed = false;
            EnableInput();

            IInitializeWithPlayerProfile[] initializers = base.GetComponentsInChildren<IInitializeWithPlayerProfile>();
            foreach(IInitializeWithPlayerProfile initialize in initializers) {
                initialize.Initialize( controllingPlayer );
            }
        }

        public void Initialize(MenuCursor parentCursor, Select onSelection, SelectableBase initiallyOverElement,
                               bool canCancel = false, Callbacks.Void onCancelled = null, bool canPause = false, params string[] paramsForSelectedElement) {
            this.Initialize( parentCursor.controllingPlayer, onSelection, initiallyOverElement, canCancel, onCancelled, canPause, paramsForSelectedElement );
            // Set after the other overload runs; cancelling reactivates this parent.
            this.parentMenu = parentCursor;
        }

        /// <summary>
        /// If it's possible to be destroyed, there's a chance that the input events aren't cleaned up
        /// when they were meant to be removed, so clean it up ourselves on destroy.
        /// </summary>
        public void OnDestroy() {
            Dispose();
        }

        private void Dispose() {
            if(!hasBeenDisposed) {
                hasBeenDisposed = true;
                controllingPlayer.SendVertAndHorizInput.Remove( directionalInputCommand );
                controllingPlayer.OnAButtonHit.Remove( selectInputCommand );
                controllingPlayer.OnAButtonReleased.Remove( selectReleasedCommand );
                if(canCancel) {
                    controllingPlayer.OnBButtonHit.Remove( cancelInputCommand );
                }
                isEnabled = false;
            }
        }

        /// <summary>
        /// Needed to re-register the commands with the player profile.
        /// </summary>
        public void OnEnable() {
            // Re-adds commands only after Dispose has set isEnabled to false, so enabling again
            // does not register them twice.
            if(isEnabled.HasValue && !isEnabled.Value) {
                EnableInput();
            }
        }

        private void EnableInput() {
            controllingPlayer.SendVertAndHorizInput.Add(directionalInputCommand);
            controllingPlayer.OnAButtonHit.Add(selectInputCommand);
            controllingPlayer.OnAButtonReleased.Add(selectReleasedCommand);
            if(canCancel) {
                controllingPlayer.OnBButtonHit.Add(cancelInputCommand);
            }
            hasBeenDisposed = false;
            isEnabled = true;
            ignoreFirstFewFrames = 3;
        }

        public void OnDisable() {
            Dispose();
        }

        private void ReceiveDirectionalInput(params float[] input) {
            // A pausable cursor ignores the stick while the game is paused.
            if(time.Time.IsPaused() && canPause) {
                return;
            }

            Vector2 actualInput = new Vector2( input[1], input[0] );
            // Below magnitude 0.5 the stick counts as released. For example, (0.3, 0.3) is about
            // 0.42, which resets the stored direction so the next push moves again.
            if(actualInput.magnitude < 0.5f) {
                previouslyUsedInput = null;
                return;
            }
            else if(previouslyUsedInput != null) {
                // A held stick moves the cursor only once and moves it again only after turning at
                // least 40 degrees. For example, going from (1,0) to (0,1) is 90 degrees and
                // moves, while going to (0.9,0.3) is about 18 degrees and does not.
                float angleChange = Vector2.Angle( previouslyUsedInput.Value, actualInput );
                if(Math.Abs( angleChange ) < 40f) {
                    return;
                }
            }

            // If no neighbor lies within the tolerance, nothing moves and the stored direction
            // stays as it was.
            SelectableBase target = currentlyOverElement.TryGetNeighborInDirection(actualInput.x, actualInput.y, angleTolerance > 0f ? angleTolerance : 40f);
            if(target != null) {
                previouslyUsedInput = actualInput;
                ChangeHighlight(target);
            }
        }

        public void ChangeHighlight(SelectableBase target) {
            // The highlight SFX plays only when leaving a previous element, so a cursor's first
            // highlight is silent.
            if(ignoreFirstFewFrames > 0) { return; }
            if(currentlyOverElement != null) {
                currentlyOverElement.OnUnhighlight(this);
                if(shouldPlaySFXHighlight) {
                    Game.Instance.Messenger.SendMessage("Play Menu SFX Highlight");
                }
            }
            currentlyOverElement = target;

            // Reparents the cursor onto the target while keeping its world position, then moves it
            // onto the target, so it follows the element.
            base.transform.SetParent( target.transform, true );
            base.transform.position = target.transform.position;

            currentlyOverElement.OnHighlight(this);
        }

        private void OnSelectInput() {
            if(ignoreFirstFewFrames > 0) { return; }
            // Deactivating triggers OnDisable and Dispose, so the cursor stops receiving input
            // until reactivated, for example by IntegerMenu for a disabled entry.
            base.gameObject.SetActive(false);
            if(onSelect != null) {
                onSelect(this, currentlyOverElement);
            }
            currentlyOverElement.OnSelect(this, paramsForSelectedElement);
            if(shouldPlaySFXSelect && currentlyOverElement.GetComponent<MenuCursorMuteSelectTag>() == null ) {
                Game.Instance.Messenger.SendMessage("Play Menu SFX Select");
            }
            // Lets the next A release reach the element only if the press was handled here.
            canRelease = true;
        }

        private void OnSelectReleased() {
            if(canRelease) {
                currentlyOverElement.OnSelectReleased(this);
            }
            canRelease = false;
        }

        private void OnCancelInput() {
            if(ignoreFirstFewFrames > 0) { return; }
            // This path is reachable only when canCancel registered the B command.
            base.gameObject.SetActive( false );
            onCancel();
            if(parentMenu != null) {
                parentMenu.gameObject.SetActive( true );
            }
            // With no current element, the next ChangeHighlight skips the unhighlight and its SFX.
            currentlyOverElement.OnUnhighlight( this );
            currentlyOverElement = null;
            if(shouldPlaySFXCancel) {
                Game.Instance.Messenger.SendMessage("Play Menu SFX Cancel");
            }
        }

        public void LateUpdate() {
            if(ignoreFirstFewFrames >= 0) {
                ignoreFirstFewFrames--;
            }
        }
    }
}
