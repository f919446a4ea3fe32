using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace minigame.Smartography
{
    using core;
#if UNITY_EDITOR
    using core.Unity;
#endif
    using shared;
    using shared.move;
    using Random = core.Random;

    public class SmartographyMap : MonoBehaviour, IInteractable
    {
        #region Public Members

        // Holders.
        public Texture2D mapTexture { get; private set; }
        public Bounds mapBounds { get; private set; }

        #endregion


        #region Private Members

        // Members:
        [SerializeField, Tooltip("What is the map background color? It should be inperceptibly lower in alpha. Used to determine if a subregion has too much blank space.")]
        float defaultColorAlpha;
        const double defaultColorMaxPercentage_c = 0.3;
        static readonly Vector2 targetMapSubsetDims_c = new Vector2(1920, 1080);

        //for Ai.
        [SerializeField, Tooltip("This collider should provide the bounds in world space of map positions that would be obscured by UI.")]
        private Collider avoidUIRegionBounds;
        [SerializeField, Tooltip("Ensure that for each target, this many targets preceding/succeeding it are sufficiently far away.")]
        private int numTargetsToBuffer;

        // Queue:
        bool canUpdate;
        int numTargetsSelected;
        Queue<Vector2> upcomingMapPositions = new Queue<Vector2>();
        Queue<Texture2D> selectedMapTextures = new Queue<Texture2D>();
        Queue<Vector3> selectedCorrectObjPositions = new Queue<Vector3>();
        Coroutine working;
        Texture2D pendingMapTexture;
        Vector3 pendingCorrectObjPosition;

        // Callbacks.
        public core.Callbacks.URetT<int, int> GetTargetRegionDimForCount
        {
            private get; set;
        }

        #endregion


        #region Public Methods

        public void Awake()
        {
            //Get the texture subset.
            RawImage img = GetComponent<RawImage>();
            mapTexture = img.texture as Texture2D;
            mapBounds = GetComponent<Collider>().bounds;

            // Valid positions for round.
            int width = mapTexture.width - (int)targetMapSubsetDims_c.x;
            int height = mapTexture.height - (int)targetMapSubsetDims_c.y;
            Vector2 startPos = new Vector2(Random.Range(0, 3) / 2f * width, Random.Range(0, 3) / 2f * height);

            // Texture duplication.
            Color32[] map = mapTexture.GetPixels32();
            bool shouldMirror = Random.Bool();
            Stack<Color32> sharedPixels = new Stack<Color32>();
            for (int i = map.Length - 1; i >= 0; i--)
            {
                // Mirrored horizontal:
                int index = shouldMirror ? mapTexture.width - 1 - i % mapTexture.width : i % mapTexture.width;

                // Height level we're working with:
                int heightSelect = i / mapTexture.width;

                // The new index w/ this taken into effect.
                int curIndex = heightSelect * mapTexture.width + index;

                //Pixel selection.
                if (index >= startPos.x && index < startPos.x + targetMapSubsetDims_c.x)
                    if (heightSelect >= startPos.y && heightSelect < startPos.y + targetMapSubsetDims_c.y)
                        sharedPixels.Push(map[curIndex]);
            }

            // Set the actual texture.
            mapTexture = new Texture2D((int)targetMapSubsetDims_c.x, (int)targetMapSubsetDims_c.y, mapTexture.format, false);
            mapTexture.SetPixels32(sharedPixels.ToArray());
            mapTexture.Apply();
            img.texture = mapTexture;
        }

        public void InteractHit(Interactor interactor)
        {
            //Just inform player of interaction.
            SmartographyPlayer player = interactor.GetComponent<SmartographyPlayer>();
            player.ReceiveInteraction(false, -1);
        }
        public void InteractHold(Interactor interactor, bool isStartingHold) { }


        // For map subsets.
        public void StartSelectingMapRegions()
        {
            RefreshPositionSelections();

            canUpdate = true;
        }
        public void StopSelectingMapRegions()
        {
            canUpdate = false;
            while (selectedMapTextures.Count > 0)
                Destroy(selectedMapTextures.Dequeue());
            selectedCorrectObjPositions.Clear();
        }
        private void RefreshPositionSelections()
        {
            //Fill queue:
            int numTargetsToQueue = 16;

            //Selector points.
            List<Vector2> points = BSPGenerator.GetRandomPoints(numTargetsToQueue, Vector2.one * 0.5f, 
                transform.position.AddTo(-mapBounds.extents.x, -mapBounds.extents.y),
                transform.position.AddTo(mapBounds.extents.x, mapBounds.extents.y));
            points.Shuffle();
            upcomingMapPositions.EnqueueAll(points);
        }

        public void Update()
        {
            if (!canUpdate)
                return;

            //Wait if we have too many.
            if (selectedMapTextures.Count > 6)
                return;

            if(upcomingMapPositions.Count <= 0)
                RefreshPositionSelections();

            //Either check if pending texture exists. If so, we've just finished some work, so learn the prev results.
            //Then allow work to occur again.
            //Else, if nothing left in queue, generate more.
            if(pendingMapTexture != null)
            {
                selectedMapTextures.Enqueue(pendingMapTexture);
                pendingMapTexture = null;
                selectedCorrectObjPositions.Enqueue(pendingCorrectObjPosition);
            }

            //Then pop from this queue, start the process of getting the valid texture choice.
            if(working == null)
                working = StartCoroutine(SelectMapRegion(upcomingMapPositions.Dequeue()));
        }
        
        public IEnumerator SelectMapRegion(Vector3 position)
        {
            // Resumes after StartCoroutine has returned, so the working = null below is not overwritten by its result.
            yield return null;
            pendingMapTexture = null;
            int regionDim = GetTargetRegionDimForCount(numTargetsSelected);
            int regionExtent = regionDim / 2;

            const int attemptsToTry = 40;
            int attemptsLeft = attemptsToTry;
            float mapHalfWidth = mapBounds.center.x - mapBounds.extents.x;
            float mapHalfHeight = mapBounds.center.y - mapBounds.extents.y;
            while (attemptsLeft >= 0)
            {
                //Calculate Start Texture Coordinates.
                int textureX = Mathf.RoundToInt(((position.x - mapHalfWidth) / mapBounds.size.x) * mapTexture.width);
                textureX = Mathf.Clamp(textureX - regionExtent, 0, mapTexture.width - regionDim - 1);
                int textureY = Mathf.RoundToInt(((position.y - mapHalfHeight) / mapBounds.size.y) * mapTexture.height);
                textureY = Mathf.Clamp(textureY - regionExtent, 0, mapTexture.height - regionDim - 1);

                //Get the valid coordinates.
                Color[] selectedPixels = mapTexture.GetPixels(textureX, textureY, regionDim, regionDim);

                // How many valid pixels used? (Alpha values vary per map design, but one default/invalid alpha is used throughout each one.)
                short numPixelsValid = 0;
                for (int i = 0; i < selectedPixels.Length; i++)
                {
                    if (selectedPixels[i].a == defaultColorAlpha)
                        numPixelsValid++;
                }

                //Extra check: How close is this to a recent selection?
                bool isTooClose = false;
                int num = System.Math.Min(numTargetsToBuffer, selectedCorrectObjPositions.Count);
                for(int i = 0; i < num; i++)
                {
                    Vector3 desiredTarget = selectedCorrectObjPositions.ElementAt(selectedCorrectObjPositions.Count - num + i);
                    if((desiredTarget - position).magnitude < 3)
                    {
                        isTooClose = true;
                        break;
                    }
                }

                // Valid region.
                if (!isTooClose && numPixelsValid < (regionDim * regionDim) * (1 - defaultColorMaxPercentage_c))
                {
                    position = new Vector3((textureX + regionExtent) / (float)mapTexture.width * mapBounds.size.x + mapHalfWidth,
                        (textureY + regionExtent) / (float)mapTexture.height * mapBounds.size.y + mapHalfHeight, 0f);

                    //Also are we too close to the UI:
                    if (!avoidUIRegionBounds.bounds.Contains(position))
                    {
                        //Success. Create a texture with the subset, add to the pending texture buffer.
                        Texture2D newTexture = new Texture2D(regionDim, regionDim);
                        newTexture.filterMode = FilterMode.Bilinear;
                        newTexture.SetPixels(selectedPixels);
                        newTexture.Apply();

                        pendingCorrectObjPosition = position;
                        pendingMapTexture = newTexture;

                        //Let next work refresh try again.
                        working = null;
                        numTargetsSelected++;
                        break;
                    }
                }
                
                // Try again.
                position = position.AddTo(Random.Sign() * Random.Range(0.15f, 0.5f), Random.Sign() * Random.Range(0.15f, 0.5f), 0f);

                attemptsLeft--;

                yield return null;
            }

            // Fail on too many attempts. (Quite unlikely.)
            working = null;
            yield break;
        }

        public void CreateNewTargets(int count, out List<Texture2D> targetTextures, out List<GameObject> targetCorrectRegionObjects)
        {
            targetTextures = new List<Texture2D>();
            targetCorrectRegionObjects = new List<GameObject>();

            for (int i = 0; i < count; i++)
            {
                // shouldn't occur, but we don't want any crash issues around here:
                if (selectedMapTextures.Count == 0)
                    return;

                Texture2D t2d = selectedMapTextures.Dequeue();
                if (t2d == null)
                {
                    // Bad code, but shouldn't show this often.
                    i--;
                    selectedCorrectObjPositions.Dequeue();
                    continue;
                }
                targetTextures.Add(t2d);

                GameObject obj = ResourceLoader.Instantiate("Minigame/Smartography/CorrectRegion", true, null,
                    selectedCorrectObjPositions.Dequeue());
                obj.GetComponent<SmartographyCorrectRegion>().Initialize(i);
                targetCorrectRegionObjects.Add(obj);
            }
        }
    }

    #endregion
}
