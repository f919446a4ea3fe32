/*
 * Plays a menu sound effect when a matching message arrives through the game's messenger. The
 * component registers with the messenger on Start and unregisters on OnDestroy. GiveMessage
 * compares the message with each list entry, ignoring case, then stops that entry's player
 * (passing true and 0.4f) and plays it again.
 */
using System.Collections.Generic;
using core;
using UnityEngine;

namespace audio
{
    public class MenuSFXMessageReceiver : MonoBehaviour, IReceiveMessages
    {
        public static MenuSFXMessageReceiver Instance;

        [System.Serializable]
        public class ExpectedMessageAndAudio
        {
            public string message;
            public AudioPlayer audioPlayer;
        }

        [SerializeField]
        [Tooltip("Each AudioPlayer will be played upon receiving a specific message. Assuming that each has a unique message.")]
        List<ExpectedMessageAndAudio> myAudioList;

        public void Awake()
        {
            // Only the first instance becomes Instance; later ones still register and play sounds.
            if (Instance == null)
                Instance = this;
        }

        public void Start()
        {
            Game.Instance.Messenger.Register(this);
        }

        public void OnDestroy()
        {
            Game.Instance.Messenger.Unregister(this);
        }

        public void GiveMessage(string message)
        {
            for (int i = 0; i < myAudioList.Count; ++i)
            {
                if (myAudioList[i].message.Equals(message, System.StringComparison.OrdinalIgnoreCase))
                {
                    myAudioList[i].audioPlayer.Stop(true, 0.4f);
                    myAudioList[i].audioPlayer.Play();
                    // Stops at the first match, so a later entry with the same message never
                    // plays.
                    break;
                }
            }
        }
    }
}
