/*
 * Builds cupcakes for one plate from a byte that picks frosting, cake and wrapper materials, and
 * gives out a clone of a random displayed cupcake as the target. Initialize checks that there are
 * 8, 4 and 8 materials, which make exactly 256 combinations, one per byte value. This way distinct
 * bytes always give distinct cupcakes, and any byte indexes inside the arrays.
 */
using core;
using shared;
using System;
using UnityEngine;

namespace minigame.MindGamesGame
{
    public class MindGamesAltGroup : MindGamesGroup_base
    {
        // Materials selected by the cupcake encoding.
#pragma warning disable CS0649
        [SerializeField] private Material[] frostingMats;
        [SerializeField] private Material[] cakeMats;
        [SerializeField] private Material[] wrapperMats;
#pragma warning restore CS0649

        private int groupIndex;

        public override void Initialize(int maxNumObjects, int groupIndex, Vector2 bspBuffer)
        {
            base.Initialize(maxNumObjects, groupIndex, bspBuffer);

            this.groupIndex = groupIndex;

            if (frostingMats.Length != (int)Mathf.Pow(2, 3) || cakeMats.Length != 4 || wrapperMats.Length != (int)Mathf.Pow(2, 3))
            {
                throw new ArgumentOutOfRangeException("Incorrect numbers of materials specified for alt cupcake groups.");
            }
        }

        /// <summary>
        /// Adds a cupcake whose materials are given by the encoding.
        /// </summary>
        public void AddNewCupcake(byte encoding)
        {
            // Bits 0-2: frosting, bits 3-4: cake, bits 5-7: wrapper.
            int frostingIndex = (encoding >> 0) & 0b00000111;
            // For 181 (0b10110101), the frosting above is 5, this line gives cake 2, and the next
            // line gives wrapper 5.
            int cakeIndex = (encoding >> 3) & 0b00000011;
            int wrapperIndex = (encoding >> (3 + 2)) & 0b00000111;

            // These correlate with settings in the inspector.
            AddCupcake(frostingMats[frostingIndex], cakeMats[cakeIndex], wrapperMats[wrapperIndex]);
        }

        public GameObject CopyRandomTarget(out GameObject original)
        {
            // displayedCupcakes must not be empty. The controller first picks a group with a
            // nonzero CupcakeCount. The original is passed out so the caller can mark it and
            // attach the correct marker to it.
            int targetCupcake = core.Random.Range(0, displayedCupcakes.Count);
            original = displayedCupcakes[targetCupcake];
            return ResourceLoader.Clone(displayedCupcakes[targetCupcake], null);
        }
    }
}
