/*
 * Adds finish positions chosen by rank; rank 1 maps to moveToTargets[0].
 */
using UnityEngine;

namespace minigame.BelowTheBelt
{
    public class BelowTheBeltTrackSegment_End : BelowTheBeltTrackSegment
    {
        public Vector3 GetMoveToTarget(int rank)
        {
            return moveToTargets[rank - 1].position;
        }

        [SerializeField]
        private Transform[] moveToTargets;
    }
}
