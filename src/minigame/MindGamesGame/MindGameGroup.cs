/*
 * Builds one group of identical cupcakes that share a frosting and a cake material, and later
 * hands them out among the players who picked the group. Callers use the four-argument Initialize,
 * then call OnPlayerSelection once per picking player, then SendObjectsToPlayer once per player;
 * each call takes an equal share off the displayed list.
 */
using minigame.common;
using shared;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace minigame.MindGamesGame
{
    public class MindGameGroup : MindGamesGroup_base
    {
        public int NumObjects { get; private set; }
        public int NumPlayersSelected { get; private set; }
        /// <summary>
        /// Integer share: 7 cupcakes and 2 players give 3 each, leaving 1 behind. It is zero when
        /// nobody has selected the group.
        /// </summary>
        public int CountPerPlayer { get { return NumPlayersSelected == 0 ? 0 : NumObjects / NumPlayersSelected; } }

        [SerializeField] private Material[] frostingMats;
        [SerializeField, Tooltip("Expected order: vanilla, chocolate, red velvet, pumpkin/carrot/orange.")]
        private Material[] cakeMats;
        [SerializeField]
        private Material wrapperMat;

        public override void Initialize(int maxNumObjects, int groupIndex, Vector2 bspBuffer)
        {
            // Blocks the base signature, which has no frosting colour index.
            throw new InvalidOperationException("Call the other MindGameGroup Initialize.");
        }
        public void Initialize(int numObjects, int groupColorIndex, int groupIndex, Vector2 bspBuffer)
        {
            base.Initialize(numObjects, groupIndex, bspBuffer);
            NumObjects = numObjects;
            int chosenCakeMat = core.Random.Range(0, 8);
            // Rolls below 3 map to cake material 0, rolls 3 to 5 to material 1, 6 to material 2,
            // and anything higher to material 3.
            int cakeMatIndex = chosenCakeMat < 3 ? 0 : (chosenCakeMat < 6 ? 1 : (chosenCakeMat == 6 ? 2 : 3));
            for (int i = 0; i < numObjects; ++i)
            {
                AddCupcake(frostingMats[groupColorIndex], cakeMats[cakeMatIndex], wrapperMat);
            }
        }

        public void OnPlayerSelection()
        {
            NumPlayersSelected++;
        }
        public void SendObjectsToPlayer(Vector3 targetPosition, float duration)
        {
            for (int i = 0; i < CountPerPlayer; ++i)
            {
                // Each cupcake is taken off the end of the list and moves to the target with
                // smooth-step easing. From half the duration it shrinks, reaching zero size as it
                // arrives.
                GameObject currCupcake = displayedCupcakes[displayedCupcakes.Count - 1];
                displayedCupcakes.RemoveAt(displayedCupcakes.Count - 1);
                StartCoroutine(Coroutines.LerpPosition(currCupcake.transform, targetPosition, true, duration, false, CoroutineLerps.SmoothStep));
                StartCoroutine(Coroutines.DoCoroutineSequence(new IEnumerator[] {
                    Coroutines.DoIn(duration / 2, ()=> { }),
                    Coroutines.LerpScale(currCupcake.transform, Vector3.zero, duration / 2, CoroutineLerps.Linear)
                }));
            }
        }
    }
}
