/*
 * Base for a selectable group that scatters prefab objects over a surface. Initialize turns the
 * renderer's bounds into a local area, asks BSPGenerator for spaced points, shuffles them into a
 * queue and shows the input icon for the group's index. AddCupcake then takes one point per
 * object, spawns the prefab there and sets its three materials. Subclasses decide how many objects
 * to add and with which materials.
 */
using shared;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace minigame.MindGamesGame
{
    public abstract class MindGamesGroup_base : MonoBehaviour
    {
        [SerializeField, Tooltip("Prefab for the object to display.")]
        protected string prefabResourcesPath;

        [SerializeField, Tooltip("Parent for cupcake objects. Should be a child of this object, so that when destroyed the group objects are also destroyed.")]
        private Transform objectInstanceContainer;
        [SerializeField, Tooltip("Some object on which to distribute the objects, for determining BSP points.")]
        protected Renderer groupVisualContainerObject;

        [SerializeField, Tooltip("The control icon to use for selecting this group will be output here.")]
        protected RawImage buttonOutput;
        [SerializeField, Tooltip("This will hold the icons for the players who selected this group.")]
        protected HorizontalLayoutGroup playerIconDisplay;

        public HorizontalLayoutGroup PlayerIconDisplay
        {
            get { return playerIconDisplay; }
        }

        /// <summary>
        /// Points still free for placing objects; each AddCupcake call consumes one.
        /// </summary>
        protected Queue<Vector2> cupcakeDistribution;
        protected List<GameObject> displayedCupcakes = new List<GameObject>();

        /// <summary>
        /// Counts the objects actually placed, not the points generated.
        /// </summary>
        public int CupcakeCount { get { return displayedCupcakes.Count; } }

        public virtual void Initialize(int maxNumObjects, int groupIndex, Vector2 bspBuffer)
        {
            // The spacing buffer shrinks more for larger groups: 0.8 below 16 objects and 0.6
            // otherwise, so a buffer of 1.15 becomes 0.92 or 0.69.
            float cutoffForDesiredMin = maxNumObjects < 16 ? 0.8f : 0.6f;

            // The area is the renderer's world bounds on x and z, shrunk by 1.2 on each side. It
            // is then made relative to the renderer's transform position, so the points are
            // offsets from the group.
            Vector2 dimsMin = new Vector2(groupVisualContainerObject.bounds.min.x + 1.2f, groupVisualContainerObject.bounds.min.z + 1.2f);
            Vector2 dimsMax = new Vector2(groupVisualContainerObject.bounds.max.x - 1.2f, groupVisualContainerObject.bounds.max.z - 1.2f);

            dimsMin -= new Vector2(groupVisualContainerObject.transform.position.x, groupVisualContainerObject.transform.position.z);
            dimsMax -= new Vector2(groupVisualContainerObject.transform.position.x, groupVisualContainerObject.transform.position.z);

            List<Vector2> pointList = new List<Vector2>(BSPGenerator.GetRandomPoints(maxNumObjects, bspBuffer * cutoffForDesiredMin, dimsMin, dimsMax));

            cupcakeDistribution = pointList.ShuffleToQueue();

            // Index 0 shows the left icon, 1 the right, and any other the up icon, matching the
            // player's input mapping.
            string iconDirection = "Shared/UI/Input/Others/" + ((groupIndex == 0) ? "DIRECTIONLEFT" : (groupIndex == 1) ? "DIRECTIONRIGHT" : "DIRECTIONUP");

            buttonOutput.texture = ResourceLoader.Get<Texture2D>(iconDirection);
        }

        protected void AddCupcake(Material frostingMat, Material cakeMat, Material wrapperMat)
        {
            // Dequeue throws once every generated point is used, so a group holds at most
            // maxNumObjects objects per Initialize.
            Vector2 positionXZ = cupcakeDistribution.Dequeue();

            GameObject cupcakeObject = ResourceLoader.Instantiate(prefabResourcesPath, true, objectInstanceContainer, new Vector3(positionXZ.x, 0, positionXZ.y));

            Renderer renderer = cupcakeObject.GetComponentInChildren<Renderer>();
            // Renderer.materials returns an array copy, so the edited array is assigned back. Slot
            // 0 is the wrapper, 1 the cake and 2 the frosting.
            Material[] mats = renderer.materials;
            mats[0] = wrapperMat;
            mats[1] = cakeMat;
            mats[2] = frostingMat;
            renderer.materials = mats;

            displayedCupcakes.Add(cupcakeObject);
        }
    }
}
