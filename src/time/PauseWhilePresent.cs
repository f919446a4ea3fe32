/*
 * Holds the game paused while at least one instance is alive, or only while it is enabled when
 * shouldOnlyPauseWhileEnabled is set. A static count shared by all instances means time resumes
 * only when the last one lets go. Example: two instances push count_s to 2; removing one leaves 1
 * and time stays paused; removing the second reaches 0 and unpauses.
 */
using UnityEngine;

namespace time
{
    public class PauseWhilePresent : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("If true, this will only pause while this object is enabled. Otherwise, this will pause as long as this object exists.")]
        private bool shouldOnlyPauseWhileEnabled = false;
        private static int count_s = 0;

        public void Awake()
        {
            if(!shouldOnlyPauseWhileEnabled)
            {
                Pause();
            }
        }

        public void OnEnable()
        {
            if(shouldOnlyPauseWhileEnabled)
            {
                Pause();
            }
        }

        public void OnDisable()
        {
            if(shouldOnlyPauseWhileEnabled)
            {
                Unpause();
            }
        }

        public void OnDestroy()
        {
            if(!shouldOnlyPauseWhileEnabled)
            {
                Unpause();
            }
        }

        private void Pause()
        {
            ++count_s;
            Time.Pause();
        }

        private void Unpause()
        {
            --count_s;
            if(count_s <= 0)
            {
                Time.Unpause();
            }
        }
    }
}
