/*
 * Tracks, for each player index, which conveyors currently lead toward a bin, based on which
 * detector zones that player's object is inside. Collision proxies report enters and exits with
 * the detector's ID as args. Each enter appends that detector's conveyors to the player's list,
 * and each exit removes them. AISelectConveyor holds the same list instance and reads it every
 * update, so the dictionary is created in Awake before any lookup.
 */
using UnityEngine;
using System.Linq;

using System.Collections.Generic;

using core;

using input;
using player;
using shared;

namespace minigame.BelowTheBelt
{
    public class AIController : MonoBehaviour, IHaveCollisionProxy
    {
        [SerializeField, Tooltip("The conveyor belts and the directions that would direct towards bins in range of each detector object. Conveyors should be in priority order.")]
        private List<Detector> detectors;

        private Dictionary<int, List<Conveyor>> currentConveyorTargetsByPlayerIndex;

        public void Awake()
        {
            currentConveyorTargetsByPlayerIndex = new Dictionary<int, List<Conveyor>>();
        }

        /// <summary>
        /// Creates the list on first request, so an AI state built before any collision still gets
        /// the instance that later collisions fill.
        /// </summary>
        public List<Conveyor> GetConveyorListForPlayerIndex(int playerIndex)
        {
            if (!currentConveyorTargetsByPlayerIndex.ContainsKey(playerIndex))
            {
                currentConveyorTargetsByPlayerIndex.Add(playerIndex, new List<Conveyor>());
            }
            return currentConveyorTargetsByPlayerIndex[playerIndex];
        }

        /// <summary>
        /// Both collision handlers require other to carry an IHavePlayerIndex, and they throw an
        /// ArgumentException when no detector has the given ID.
        /// </summary>
        public void HandleCollisionEnter(GameObject other, string args)
        {
            var pTag = other.GetComponent<IHavePlayerIndex>();
            var index = pTag.playerIndex;

            if (!currentConveyorTargetsByPlayerIndex.ContainsKey(index))
            {
                currentConveyorTargetsByPlayerIndex.Add(index, new List<Conveyor>());
            }

            var detector = detectors.Where(d => d.collisionProxyID.Equals(args)).FirstOrDefault();
            if (detector == null)
            {
                throw new System.ArgumentException("Couldn't find detector with an ID of " + args + ".");
            }
            for (int i = 0; i < detector.conveyors.Count; ++i)
            {
                currentConveyorTargetsByPlayerIndex[index].Add(detector.conveyors[i]);
            }
        }

        public void HandleCollisionExit(GameObject other, string args)
        {
            var pTag = other.GetComponent<IHavePlayerIndex>();
            var index = pTag.playerIndex;

            if (!currentConveyorTargetsByPlayerIndex.ContainsKey(index))
            {
                currentConveyorTargetsByPlayerIndex.Add(index, new List<Conveyor>());
                // An exit with no earlier enter only creates the empty list.
                return;
            }

            var detector = detectors.Where(d => d.collisionProxyID.Equals(args)).FirstOrDefault();
            if (detector == null)
            {
                throw new System.ArgumentException("Couldn't find detector with an ID of " + args + ".");
            }
            for (int i = 0; i < detector.conveyors.Count; ++i)
            {
                // Remove takes out one copy at a time, so a conveyor listed by two overlapping
                // detectors stays in the list until the player leaves both.
                currentConveyorTargetsByPlayerIndex[index].Remove(detector.conveyors[i]);
            }
        }

        [System.Serializable]
        public class Detector
        {
            public List<Conveyor> conveyors;
            public string collisionProxyID;
        }

        [System.Serializable]
        public class Conveyor
        {
            public ConveyorController conveyor;
            public bool isLeft;
        }
    }
}
