using shared;
using System.Collections;
using System.Collections.Generic;
using time;
using UnityEngine;
using UnityEngine.UI;
using Random = core.Random;
using Time = time.Time;

namespace minigame.CountOnIt
{

    /// <summary>
    /// A piece of data on the screen for the minigame to read.
    /// </summary>
    public class CountOnItSymbol : MonoBehaviour
    {

        /// <summary>
        /// The icon representing this piece of data.
        /// </summary>
        public Texture2D icon { get; private set; }

        /// <summary>
        /// The index of this symbol's group.
        /// </summary>
        public int groupIndex { get; private set; }

        /// <summary>
        /// Used to move the symbol around.
        /// </summary>
        [SerializeField, Tooltip("Disabled if the symbol won't need it.")]
        private Rigidbody myRigidbody;

        /// <summary>
        /// The image output of the symbols.
        /// </summary>
        [SerializeField]
        private RawImage imageOutput;

        /// <summary>
        /// The time it takes to flip.
        /// </summary>
        private const float flipDuration_c = 0.4f;

        /// <summary>
        /// The time left until flipping. -1 means it's not flipping, and CountOnItSymbol will not Update.
        /// </summary>
        private float timeUntilFlip = -1.0f;

        /// <summary>
        /// Initialize this symbol.
        /// </summary>
        /// <param name="icon">The image to use.</param>
        public void Initialize(Texture2D icon)
        {
            // icon is the true symbol that counting uses; the displayed texture can differ while a
            // flip is pending.
            this.icon = icon;
            imageOutput.texture = this.icon;

            // disabled for flipping
            enabled = false;

            // disabled for moving, needs an announcement first
            myRigidbody.isKinematic = true;
        }

        /// <summary>
        /// Start moving this symbol.
        /// </summary>
        /// <param name="velocity">The velocity to move at.</param>
        public void AddVelocity(Vector2 velocity)
        {
            // Leaving the rigidbody kinematic is what keeps a symbol still until it is told to
            // move.
            myRigidbody.isKinematic = false;
            myRigidbody.velocity = velocity;
            // Drawn last so a moving symbol appears over the still ones.
            transform.SetAsLastSibling();
        }

        /// <summary>
        /// Enables flipping and records when to start flipping.
        /// </summary>
        /// <param name="maxTimeBeforeFlipping">The maximum amount of time before flipping.</param>
        /// <param name="possibleIcons">Where to find another image.</param>
        public void PrepareToFlip(float maxTimeBeforeFlipping, List<Texture2D> possibleIcons)
        {
            // flip at some random point in the near future
            timeUntilFlip = Random.Range(1.0f, maxTimeBeforeFlipping - flipDuration_c);

            // a flip needs a temporary random icon
            int iconIndex;
            do
            {
                iconIndex = Random.Range(0, possibleIcons.Count);
            } while (possibleIcons[iconIndex] == icon);
            // Shows a wrong icon until the flip reveals the real one.
            imageOutput.texture = possibleIcons[iconIndex];

            // everything is ready, start listening to time to enact the flip
            enabled = true;
        }

        /// <summary>
        /// Check if it's time to flip.
        /// </summary>
        public void Update()
        {
            // not flipping
            if (timeUntilFlip <= 0.0f)
            {
                return;
            }

            // tick down
            timeUntilFlip -= Time.deltaTime;
            // Only the first tick to cross zero starts the flip; after that the check above
            // returns early.
            if (timeUntilFlip <= 0.0f)
            {
                // FLIPPITY FLIP FLIP
                StartCoroutine(DoFlip());
            }
        }

        /// <summary>
        /// Do the flip.
        /// </summary>
        private IEnumerator DoFlip()
        {
            yield return Coroutines.LerpScale(transform, new Vector3(0, 1, 1), flipDuration_c / 2, CoroutineLerps.Linear);
            // The real icon is swapped in at zero width, midway through the flip, so the change is
            // hidden.
            imageOutput.texture = icon;
            yield return Coroutines.LerpScale(transform, Vector3.one, flipDuration_c / 2, CoroutineLerps.Linear);

            // done flipping!
            enabled = false;
        }

        /// <summary>
        /// Sets kinematic.
        /// </summary>
        /// <param name="shouldSimulate">If the rigidbody should be simulated.</param>
        public void SetActive(bool shouldSimulate)
        {
            // Non-kinematic lets physics move the symbol; kinematic freezes it.
            myRigidbody.isKinematic = !shouldSimulate;
        }
    }

}
