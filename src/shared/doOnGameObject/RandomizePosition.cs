/*
 * Moves an object to a random local position between two corner vectors, chosen anew on each call.
 */
using UnityEngine;

namespace shared.doOnGameObject
{
    public class RandomizePosition : IDoOnGameObject
    {
        private Vector3 lowerBound;
        private Vector3 upperBound;

        public RandomizePosition(Vector3 lowerBoundLocal, Vector3 upperBoundLocal)
        {
            lowerBound = lowerBoundLocal;
            upperBound = upperBoundLocal;
        }

        public void DoOnGameObject(GameObject go)
        {
            var rng = core.Random.RangeVector(lowerBound, upperBound);
            // The position is local, so it is relative to the object's parent.
            go.transform.localPosition = rng;
        }
    }
}
