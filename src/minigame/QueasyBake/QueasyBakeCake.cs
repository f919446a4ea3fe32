/*
 * Holds the cake whose texture gets burned and scores the result. Initialize spawns candle burners
 * next to the player's burner, clones the cake texture and sets up a per-pixel burn score array.
 * While CanBurn is set, Update lets every burner paint into that shared array and texture. Static
 * helpers map world positions to texture pixels and test them against the cake and candle masks.
 * ShowScoreBreakdown then moves the camera, turns burn scores into bands and an overall Score, and
 * reveals each band's pixels and percentage in turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using shared;
using UnityEngine;
using UnityEngine.UI;

namespace minigame.QueasyBake {
    public class QueasyBakeCake : MonoBehaviour {
        /// <summary>
        /// Bands run from underdone to overdone, and their int values index the per-band arrays
        /// used in scoring and display.
        /// </summary>
        public enum ScoreBand {
            Raw = 0, Underbaked = 1, GoodUnder = 2, Great = 3, GoodOver = 4, Overbaked = 5, Burnt = 6
        }

        [SerializeField] private string cakeResourceName;
        [SerializeField] private Renderer cakeRenderer;
        [SerializeField, Tooltip("This is used during the score breakdown to show which pixels scored in which point band. Should start disabled.")] RawImage cakeBreakdownTexture;
        [SerializeField] private Transform cakeObject;
        private float cakeObjectDim;
        [SerializeField, Tooltip("This image should indicate which pixels are excluded from this cake's mesh by making them transparent on this mask. Dimensions should match the main texture.")] private Texture2D cakePixelMask;
        [SerializeField, Tooltip("This will vary slightly between cakes to reflect them having differing surface areas, and based on UV mapping.")] private int playerBurnRadius;
        [SerializeField, Tooltip("This mask should give valid candle positions as nonzero alpha, accounting for player start position.")] private Texture2D candlePositionMask;
        [SerializeField, Tooltip("This is local to the cake.")] Vector3 playerSpawnPos;

        private Texture2D mainTexture;
        private Color32[] texturePixels;
#pragma warning disable 414
        [SerializeField, Tooltip("Each of these should pair with a normalized value for where they occur. Perfectly baked should be .6")] private ColorMaterialByValues.MapEntry[] cakeColors;
#pragma warning restore 414
        private double[] pixelScores;
        private List<QueasyBakeBurner> burners = new List<QueasyBakeBurner>();
        const string scoreTextResource_c = "Minigame/QueasyBake/ScoreText";
        private Transform scoreBreakdownTextContainer;
        /// <summary>
        /// A burn score of .55 falls in the Great band, which covers .385 to .64.
        /// </summary>
        public const double targetScore_c = .55;

        public bool CanBurn { get; set; }

        public string CakeResourceName {
            get {
                return cakeResourceName;
            }
        }
        /// <summary>
        /// The width is measured lazily from the renderer's bounds; zero means it has not been
        /// measured yet.
        /// </summary>
        private float CakeObjectDim {
            get {
                if (cakeObjectDim == 0) {
                    cakeObjectDim = cakeRenderer.bounds.size.x;
                }
                return cakeObjectDim;
            }
        }
        public int PlayerBurnRadius {
            get {
                return playerBurnRadius;
            }
        }
        public Vector3 PlayerSpawnPos {
            get {
                return playerSpawnPos;
            }
        }
        public GameObject CakeObject {
            get {
                return cakeObject.gameObject;
            }
        }
        public List<GameObject> CandleObjects {
            get; private set;
        }
        public double Score { get; private set; }
        public ColorByValues CakeColorMap { get; private set; }

        /// <summary>
        /// Must be called before Update or any scoring, and burning stays off until CanBurn is set.
        /// </summary>
        public void Initialize(QueasyBakeBurner myPlayer, IList<Vector3> candleLocalPositions, Transform scoreBreakdownTextContainer, Material[] possibleCandleMats) {
            CanBurn = false;

            burners.Add(myPlayer);
            CakeColorMap = new ColorByValues(cakeColors);

            CandleObjects = new List<GameObject>();
            for (int ii = 0; ii < candleLocalPositions.Count; ii++) {
                GameObject candle = ResourceLoader.Instantiate("Minigame/QueasyBake/Candle", false, transform, candleLocalPositions[ii]);
                QueasyBakeBurner candleBurner = candle.GetComponentInChildrenOrThrow<QueasyBakeBurner>();
                burners.Add(candleBurner);
                // Candles burn a radius of 5 pixels, reach full burn in 5 seconds and share the
                // cake's color map.
                candleBurner.Initialize(CakeObject, this, 5, 5f, CakeColorMap);

                candle.GetComponent<Renderer>().material = possibleCandleMats[core.Random.Range(0, possibleCandleMats.Length)];

                Rigidbody rigidBod = candle.GetComponent<Rigidbody>();
                // Lowering the center of mass makes a candle harder to tip over.
                rigidBod.centerOfMass += Vector3.down * 0.45f;

                CandleObjects.Add(candle);
            }

            cakeRenderer.materials[1] = GameObject.Instantiate(cakeRenderer.materials[1]);
            // Burning edits a cloned copy of the texture, so the texture asset itself stays
            // unchanged.
            cakeRenderer.materials[1].mainTexture = GameObject.Instantiate(cakeRenderer.materials[1].mainTexture);
            mainTexture = cakeRenderer.materials[1].mainTexture as Texture2D;
            texturePixels = mainTexture.GetPixels32();
            // Burn scores start at 0, one per pixel, in the same row-major order as texturePixels.
            pixelScores = new double[texturePixels.Length];

            this.scoreBreakdownTextContainer = scoreBreakdownTextContainer;
        }

        public void Update() {
            if (!CanBurn) {
                return;
            }
            for (int ii = 0; ii < burners.Count; ii++) {
                // Apply uploads the pixel edits to the GPU. It runs once for each burner that
                // painted, so it can run several times in one frame.
                if (burners[ii].TryBurn(texturePixels, pixelScores, mainTexture)) {
                    mainTexture.Apply();
                }
            }
        }

        public static bool IsCandlePositionValid(QueasyBakeCake cake, Vector3 candlePosition) {
            return IsPositionValidWithMask(cake, candlePosition, cake.candlePositionMask);
        }
        public static bool IsCakePositionValid(QueasyBakeCake cake, Vector3 position) {
            return IsPositionValidWithMask(cake, position, cake.cakePixelMask);
        }
        /// <summary>
        /// Maps with the mask's width, so the mask is expected to match the cake texture's size. A
        /// position off the texture is invalid; one on the texture is valid when its mask pixel has
        /// any alpha.
        /// </summary>
        private static bool IsPositionValidWithMask(QueasyBakeCake cake, Vector3 position, Texture2D mask) {
            MapPositionToPixels(cake.CakeObject.transform, cake.CakeObjectDim, position, mask.width, out int pixelX, out int pixelZ);
            if (pixelX < 0 || pixelZ < 0 || pixelX >= mask.width || pixelZ >= mask.height) {
                return false;
            }
            return mask.GetPixel(pixelX, pixelZ).a > 0;
        }
        /// <summary>
        /// Returns null off the texture or on a masked-out pixel. The array index uses the mask's
        /// width as row length, which matches the burn array only when mask and texture sizes
        /// agree.
        /// </summary>
        public static ScoreBand? GetCakePositionBurn(QueasyBakeCake cake, Vector3 position) {
            MapPositionToPixels(cake.CakeObject.transform, cake.CakeObjectDim, position, cake.cakePixelMask.width, out int pixelX, out int pixelZ);
            if (pixelX < 0 || pixelZ < 0 || pixelX >= cake.cakePixelMask.width || pixelZ >= cake.cakePixelMask.height) {
                return null;
            }
            if (cake.cakePixelMask.GetPixel(pixelX, pixelZ).a == 0) {
                return null;
            }
            int arrayPos = pixelZ * cake.cakePixelMask.width + pixelX;
            double pixelScore = cake.pixelScores[arrayPos];
            return BandPixelScore(pixelScore);
        }

        /// <summary>
        /// Converts a world position to pixel coordinates using only x and z. The offset is cake
        /// minus position, so a larger world x gives a smaller pixel x. Example: cake at x 0, width
        /// 2, position x 0.5 gives (0 - 0.5) / 2 + .5 = 0.25, and times 256 that is pixel 64.
        /// Results can fall outside 0..texDim-1, so callers check bounds.
        /// </summary>
        static public void MapPositionToPixels(Transform cakeObject, float cakeObjectDim, Vector3 position, int texDim, out int pixelX, out int pixelZ) {

            float cakeToObjectX = (cakeObject.position.x - position.x) / cakeObjectDim + .5f;
            float cakeToObjectZ = (cakeObject.position.z - position.z) / cakeObjectDim + .5f;
            float fullPixelX = cakeToObjectX * texDim;
            int roundedPixelX = (int)fullPixelX;
            // Rounds to the nearest pixel, with exact halves rounding down. The int cast truncates
            // toward zero, so values between -1 and 0 become pixel 0 rather than going negative.
            pixelX = fullPixelX - roundedPixelX > .5f ? roundedPixelX + 1 : roundedPixelX;
            float fullPixelZ = cakeToObjectZ * texDim;
            int roundedPixelZ = (int)fullPixelZ;
            pixelZ = fullPixelZ - roundedPixelZ > .5f ? roundedPixelZ + 1 : roundedPixelZ;
        }

        public IEnumerator ShowScoreBreakdown(Camera myCamera, Transform myPlayerVisual, Transform cameraPositionDuringScoreBreakdown) {
            float transitionDuration = 1f;

            Vector3 myPlayerOriginalScale = myPlayerVisual.transform.localScale;
            // The player shrink, camera rotation and camera move share one duration, so waiting on
            // the move alone covers all three.
            StartCoroutine(Coroutines.LerpScale(
                    myPlayerVisual, Vector3.zero,
                    transitionDuration, CoroutineLerps.Linear));
            StartCoroutine(Coroutines.LerpRotation(
                    myCamera.transform, cameraPositionDuringScoreBreakdown.rotation,
                    true,
                    transitionDuration: transitionDuration, lerpAlgo: CoroutineLerps.SmoothStep));
            yield return Coroutines.LerpPosition(
                    myCamera.transform, cameraPositionDuringScoreBreakdown.position,
                    true,
                    transitionDuration: transitionDuration, lerpAlgo: CoroutineLerps.SmoothStep);

            // After this call pixelScores holds band indices, which UpdateDisplayPixels compares
            // against.
            double[] scoreBreakdown = CalculateScores();
            cakeBreakdownTexture.enabled = true;
            cakeBreakdownTexture.texture = new Texture2D(mainTexture.width, mainTexture.height);
            Color32[] displayPixels = new Color32[texturePixels.Length];
            // One display color per ScoreBand, in enum order from Raw to Burnt.
            Color32[] displayColorPerBand = new Color32[] { new Color32(40, 40, 164, 255), new Color32(00, 96, 255, 255), new Color32(0, 255, 196, 255), Color.green, new Color32(144, 255, 0, 255), Color.yellow, new Color32(164, 96, 0, 255) };
            // displayPixels is never cleared, so each pass adds one more band on top of those
            // already shown. Seven bands at 0.9 seconds each take about 6.3 seconds.
            for (ScoreBand redrawBand = ScoreBand.Raw; redrawBand <= ScoreBand.Burnt; redrawBand++) {
                UpdateDisplayPixels(displayPixels, displayColorPerBand[(int)redrawBand], redrawBand);
                ((cakeBreakdownTexture.mainTexture as Texture2D)).SetPixels32(displayPixels);
                (cakeBreakdownTexture.mainTexture as Texture2D).Apply();
                GameObject textObj = ResourceLoader.Instantiate(scoreTextResource_c, shouldCache: false,
                        parent: scoreBreakdownTextContainer, shouldPreserveWorldPosition: false);
                textObj.GetComponent<Text>().text = GetOutputStringForBand(redrawBand, displayColorPerBand[(int)redrawBand], scoreBreakdown);
                yield return new WaitForSeconds(.9f);
            }

        }
        /// <summary>
        /// Masked-out pixels are set to -1 and left out of every count. The weights are Great 1,
        /// GoodUnder and GoodOver 0.8, Underbaked and Overbaked 0.35, and Raw and Burnt 0. Example:
        /// 1000 counted pixels with 600 Great, 300 GoodUnder and 100 Raw give (600 + 240) / 1000 =
        /// 0.84, and times 1.056 that is about 0.887. The mask must have as many pixels as the cake
        /// texture.
        /// </summary>
        private double[] CalculateScores() {
            int totalCount = 0;
            var maskPixels = cakePixelMask.GetPixels32();
            double[] countPerBand = new double[7];
            for (int ii = 0; ii < pixelScores.Length; ii++) {
                if (maskPixels[ii].a <= 0) {
                    pixelScores[ii] = -1;
                    continue;
                }
                var mySquareScore = pixelScores[ii];
                var myBandPerScore = BandPixelScore(mySquareScore);
                countPerBand[(int)myBandPerScore]++;
                totalCount++;
                // Overwrites the burn score with its band index, so afterwards the array no longer
                // holds burn scores.
                pixelScores[ii] = (int)myBandPerScore;
            }
            Score = countPerBand[(int)ScoreBand.Great] + countPerBand[(int)ScoreBand.GoodUnder] * .8f +
                countPerBand[(int)ScoreBand.GoodOver] * .8f + countPerBand[(int)ScoreBand.Underbaked] * .35f +
                countPerBand[(int)ScoreBand.Overbaked] * .35f;
            Score /= totalCount;
            // The 1.056 boost is capped so that Score never goes above 1.
            Score = Math.Min(1, (Score * 1.056));

            for (int ii = 0; ii < countPerBand.Length; ii++) {
                // Band counts become percentages of the counted pixels.
                countPerBand[ii] = (countPerBand[ii] / totalCount) * 100;
            }
            return countPerBand;
        }
        /// <summary>
        /// Below .11 is Raw, below .22 Underbaked, below .385 GoodUnder, above .8875 Burnt, above
        /// .775 Overbaked, above .64 GoodOver, and .385 to .64 inclusive is Great. Examples: .55
        /// and exactly .64 are Great, exactly .11 is Underbaked, and -1 is Raw.
        /// </summary>
        static public ScoreBand BandPixelScore(double pixelScore) {
            return pixelScore < .11d ? ScoreBand.Raw :
                pixelScore < .22000000000000003d ? ScoreBand.Underbaked :
                pixelScore < .385d ? ScoreBand.GoodUnder :
                .8875d < pixelScore ? ScoreBand.Burnt :
                    .775d < pixelScore ? ScoreBand.Overbaked :
                    .64d < pixelScore ? ScoreBand.GoodOver :
                    ScoreBand.Great;
        }
        private void UpdateDisplayPixels(Color32[] displayPixels, Color32 displayColorForBand, ScoreBand band) {
            for (int ii = 0; ii < pixelScores.Length; ii++) {
                if (pixelScores[ii] == (int)band) {
                    // The write index runs backwards, so the breakdown image is the burn texture
                    // turned 180 degrees.
                    displayPixels[pixelScores.Length - 1 - ii] = displayColorForBand;
                }
            }
        }
        private string GetOutputStringForBand(ScoreBand band, Color32 color, double[] countPerBand) {
            // The label color is the band color passed through AddTo with 50 for each channel. The
            // text shows a CakeScore_ key with the band name and the percentage to one decimal
            // with at least two integer digits, so 7.5 becomes 07.5.
            var textColor = ColorExtensions.AddTo(color, 50, 50, 50);
            string output = string.Format("<color=#{0}>{1}: {2}%</color>", ColorUtility.ToHtmlStringRGB(textColor), ("CakeScore_" + band), countPerBand[(int)band].ToString("00.0"));
            return output;
        }
        /// <summary>
        /// Samples the center and four corners of a square reaching extent in x and z, and drops
        /// samples that land off the texture. It sorts the rest from highest to lowest and bands
        /// the one at index Count / 2: the median with five samples, the second lowest with four.
        /// At least one sample must land on the texture, or indexing the empty list throws.
        /// </summary>
        public ScoreBand ApproximateScoreInArea(Vector3 center, float extent) {
            List<Vector2> sampledPixels = new List<Vector2>();
            QueasyBakeCake.MapPositionToPixels(cakeObject, CakeObjectDim, center, cakePixelMask.width, out int pixelX, out int pixelZ);
            sampledPixels.Add(new Vector2(pixelX, pixelZ));
            QueasyBakeCake.MapPositionToPixels(cakeObject, CakeObjectDim, new Vector3(center.x - extent, center.y, center.z - extent), cakePixelMask.width, out pixelX, out pixelZ);
            sampledPixels.Add(new Vector2(pixelX, pixelZ));
            QueasyBakeCake.MapPositionToPixels(cakeObject, CakeObjectDim, new Vector3(center.x - extent, center.y, center.z + extent), cakePixelMask.width, out pixelX, out pixelZ);
            sampledPixels.Add(new Vector2(pixelX, pixelZ));
            QueasyBakeCake.MapPositionToPixels(cakeObject, CakeObjectDim, new Vector3(center.x + extent, center.y, center.z - extent), cakePixelMask.width, out pixelX, out pixelZ);
            sampledPixels.Add(new Vector2(pixelX, pixelZ));
            QueasyBakeCake.MapPositionToPixels(cakeObject, CakeObjectDim, new Vector3(center.x + extent, center.y, center.z + extent), cakePixelMask.width, out pixelX, out pixelZ);
            sampledPixels.Add(new Vector2(pixelX, pixelZ));

            List<double> scoresAroundTarget = new List<double>();
            for (int ii = 0; ii < sampledPixels.Count; ii++) {
                int pixelPosX = (int)sampledPixels[ii].x;
                int pixelPosZ = (int)sampledPixels[ii].y;
                if (pixelPosX < 0 || pixelPosX >= cakePixelMask.width ||
                    pixelPosZ < 0 || pixelPosZ >= cakePixelMask.height) {
                    continue;
                }
                int arrayPos = pixelPosZ * cakePixelMask.width + pixelPosX;
                int newIndex = 0;
                double pixelScore = pixelScores[arrayPos];
                // Keeps the list in descending order by stopping at the first lower entry, so
                // equal scores go after the existing ones.
                for (; newIndex < scoresAroundTarget.Count; newIndex++) {
                    if (pixelScore > scoresAroundTarget[newIndex]) {
                        break;
                    }
                }
                scoresAroundTarget.Insert(newIndex, pixelScore);
            }

            return BandPixelScore(scoresAroundTarget[scoresAroundTarget.Count / 2]);
        }
    }
}
