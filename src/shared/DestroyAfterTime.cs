using UnityEngine;

namespace shared
{
    /// <summary>
    /// Destroys its object once the given seconds of game time have passed (the wait stops while
    /// the game is paused).
    /// </summary>
    public class DestroyAfterTime : MonoBehaviour
    {
        private float secondsRemaining;

        public static DestroyAfterTime AddTo(GameObject target, float seconds)
        {
            DestroyAfterTime destroyer = target.AddComponent<DestroyAfterTime>();
            destroyer.secondsRemaining = seconds;
            return destroyer;
        }

        public void Update()
        {
            secondsRemaining -= time.Time.deltaTime;
            if (secondsRemaining <= 0f)
            {
                Destroy(gameObject);
            }
        }
    }
}
