/*
 * Puts this object at a random world position between two corners when Initialize is called,
 * unlike RandomizePosition, which sets local position.
 */
using UnityEngine;

namespace shared.initialize
{
    public class RandomizePositionOnStart : MonoBehaviour, IInitializeMyself
    {
        [SerializeField] private Vector3 minPosition;
        [SerializeField] private Vector3 maxPosition;

        public void Initialize()
        {
            transform.position = core.Random.RangeVector(minPosition, maxPosition);
        }
    }
}
