using System.Collections.Generic;
using core;
using UnityEngine;

namespace audio
{
    /// <summary>
    /// Plays when an object it observes alerts it with its message (case is ignored); other
    /// alerts are let pass.
    /// </summary>
    public class AudioPlayerMessaged : AudioPlayer, IObserver
    {
        /// <summary>
        /// A list of players, so that lists of them can be set per player in the inspector.
        /// </summary>
        [System.Serializable]
        public class ListOf
        {
            public List<AudioPlayerMessaged> list;
        }

        [SerializeField]
        [Tooltip("The alert's additional info that plays this sound.")]
        private string message;

        public void Alert(IObservable observee, string additionalInfo)
        {
            if (additionalInfo != null && additionalInfo.Equals(message, System.StringComparison.OrdinalIgnoreCase))
            {
                Play();
            }
        }
    }
}
