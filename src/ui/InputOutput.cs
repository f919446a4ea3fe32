/*
 * Shows an icon texture, loaded by resource path, in a RawImage, and reloads it when a refresh
 * message arrives. Initialize runs once, from Awake or Start depending on the serialized flag. It
 * registers with the game messenger and looks for a RawImage among the children if none was
 * assigned. Display stores the path so GiveMessage can show it again later.
 */
using core;
using shared;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ui {

    /// <summary>
    /// Used to display the character currently used by a player, on their specific mode screen.
    /// Additional animation can then be scripted elsewhere.
    /// </summary>
    public class InputOutput : MonoBehaviour, IReceiveMessages {

        /// <summary>
        /// GiveMessage compares against this exact text; any other message is ignored.
        /// </summary>
        public const string forceRefreshMsg_c = "InputOutput force refresh";

        private string myIconPath = null;

        [SerializeField]
        [Tooltip("If unspecified, this will be retrieved at Awake/Start. This won't break if it's not found, though. (If it's a TextPlus you're after, that has a flag.")]
        private RawImage myIconOutput = null;

        [SerializeField]
        private bool shouldDoOnAwakeInsteadOfStart = false;

        public void Awake() {
            if(shouldDoOnAwakeInsteadOfStart) {
                Initialize();
            }
        }

        public void Start() {
            if(!shouldDoOnAwakeInsteadOfStart) {
                Initialize();
            }
        }

        private void Initialize() {
            Game.Instance.Messenger.Register(this);
            if(myIconOutput == null) {
                myIconOutput = base.gameObject.GetComponentInChildren<RawImage>();
            }

            // Without an image there is nothing to redraw, so the component stops receiving
            // messages, and Display returns early in that case.
            if(myIconOutput == null) {
                Game.Instance.Messenger.Unregister(this);
            }
        }

        public void OnDestroy() {
            Game.Instance.Messenger.Unregister(this);
        }

        public void Display(string iconToDisplay) {
            if(myIconOutput == null) { return; }
            myIconPath = iconToDisplay;
            myIconOutput.texture = ResourceLoader.Get<Texture2D>(myIconPath);
            myIconOutput.enabled = true;
        }

        public void GiveMessage(string message) {
            // Only repeats a path already shown; before the first Display the path is null and the
            // message does nothing.
            if(message.Equals(forceRefreshMsg_c) && !string.IsNullOrEmpty(myIconPath)) {
                Display(myIconPath);
            }
        }
    }
}
