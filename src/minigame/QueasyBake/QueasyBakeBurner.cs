/*
 * Paints burns onto a cake's texture from a burner object while it touches the cake. Initialize
 * must run first to pass in the cake, burn radius, full-burn time and color map. The collision
 * callbacks then switch contact on and off. Each frame the cake calls TryBurn with its shared
 * pixel and burn-score arrays, which TryBurn changes in place before it writes the affected square
 * back to the texture.
 */
using shared;
using System;
using System.Collections.Generic;
using time;
using UnityEngine;

namespace minigame.QueasyBake {
    [RequireComponent(typeof(Collider))]
    public class QueasyBakeBurner : CollisionBehaviour {
        private GameObject cakeObject;
        private QueasyBakeCake cake;
        private float cakeObjectDim;
        private int burnRadius;
        private float timeToFullBurn;
        private ColorByValues cakeColorGetter;

        [SerializeField, Tooltip("If the texture should indicate heating up, provide the renderer here.")] private Renderer myRenderer;
        [SerializeField, Tooltip("If needed, a position offset at which to center burns.")] private Vector3 burnOffset;
        [SerializeField, Tooltip("If true, this will not burn if its midpoint is not on the cake (e.g. a candle on the rim).")] private bool shouldStopIfOffCake;
        private bool isContactingCake;

        public void Initialize(GameObject cakeObject, QueasyBakeCake cake, int burnRadius, float timeToFullBurn, ColorByValues cakeColorGetter, Material burnerMaterial = null) {
            this.cakeObject = cakeObject;
            // The cake's width in world units is measured once here; MapPositionToPixels divides
            // world offsets by it to get texture fractions.
            cakeObjectDim = this.cakeObject.GetComponent<Renderer>().bounds.size.x;
            this.cake = cake;
            this.burnRadius = burnRadius;
            this.timeToFullBurn = timeToFullBurn;
            this.cakeColorGetter = cakeColorGetter;

            if (burnerMaterial != null) {
                myRenderer.material = burnerMaterial;
            }
        }

        /// <summary>
        /// Returns true only when pixels were written, which tells the caller to Apply the texture.
        /// Both arrays are indexed x + width * z, and the width also bounds z, so the texture is
        /// treated as square.
        /// </summary>
        public bool TryBurn(Color32[] texturePixels, double[] pixelBurnScores, Texture2D textureToEdit) {
            if (!isContactingCake) {
                return false;
            }
            if (shouldStopIfOffCake && !QueasyBakeCake.IsCakePositionValid(cake, transform.position)) {
                return false;
            }

            int textureDim = textureToEdit.width;
            QueasyBakeCake.MapPositionToPixels(cakeObject.transform, cakeObjectDim, transform.position + burnOffset, textureDim, out int pixelX, out int pixelZ);
            // The box is clamped to [0, textureDim], and the +1 makes the end exclusive. For
            // example, pixel 10 with radius 5 covers pixels 5 through 15.
            int xStart = Math.Min(Math.Max(pixelX - burnRadius, 0), textureDim);
            int zStart = Math.Min(Math.Max(pixelZ - burnRadius, 0), textureDim);
            int xEnd = Math.Min(Math.Max(pixelX + burnRadius + 1, 0), textureDim);
            int zEnd = Math.Min(Math.Max(pixelZ + burnRadius + 1, 0), textureDim);
            List<Color32> burnPixels = new List<Color32>();
            double burnRadiusSq = Mathf.Pow(burnRadius, 2);
            for (int pixelZfull = zStart; pixelZfull < zEnd; pixelZfull++) {
                double deltaZsq = Mathf.Pow(pixelZfull - pixelZ, 2);
                for (int pixelXfull = xStart; pixelXfull < xEnd; pixelXfull++) {
                    Color32 oldColor = texturePixels[pixelXfull + textureDim * pixelZfull];
                    double deltaXsq = Mathf.Pow(pixelXfull - pixelX, 2);
                    if (deltaXsq + deltaZsq > burnRadiusSq) {
                        // Box corners outside the circle keep their old color but must still be
                        // added, because SetPixels32 takes the whole rectangle in row order.
                        burnPixels.Add(oldColor);
                        continue;
                    }

                    double currentBurnScore = pixelBurnScores[pixelXfull + textureDim * pixelZfull];
                    // Each frame adds deltaTime / timeToFullBurn, capped at 1. With a 5 second
                    // full burn and a 0.02 second frame, a pixel gains 0.004.
                    double newBurnScore = Math.Min(1, currentBurnScore + (time.Time.deltaTime / timeToFullBurn));
                    Color newColor = cakeColorGetter.Get(newBurnScore);
                    Color32 newColor32 = new Color32((byte)(newColor.r * 255), (byte)(newColor.g * 255), (byte)(newColor.b * 255), (byte)(newColor.a * 255));
                    burnPixels.Add(newColor32);
                    texturePixels[pixelXfull + textureDim * pixelZfull] = newColor32;
                    pixelBurnScores[pixelXfull + textureDim * pixelZfull] = newBurnScore;
                }
            }
            textureToEdit.SetPixels32(xStart, zStart, xEnd - xStart, zEnd - zStart, burnPixels.ToArray());
            return true;
        }

        /// <summary>
        /// Only contact with the cake object counts, and TryBurn paints nothing until this has
        /// fired.
        /// </summary>
        protected override void HandleCollisionEnter(GameObject other) {
            if (other == cakeObject) {
                isContactingCake = true;
            }
        }
        protected override void HandleCollisionExit(GameObject other) {
            if (other == cakeObject) {
                isContactingCake = false;
            }
        }
    }
}
