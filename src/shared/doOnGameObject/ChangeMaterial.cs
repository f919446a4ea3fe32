/*
 * Replaces every material slot of every Renderer on the object and its children with a material
 * from a callback. With shouldInstance set, each slot gets its own copy.
 */
using core;
using UnityEngine;

namespace shared.doOnGameObject
{
    public class ChangeMaterial : IDoOnGameObject
    {
        private Callbacks.TVoid<Material> getMaterial;

        public ChangeMaterial(Callbacks.TVoid<Material> getMaterial, bool shouldInstance)
        {
            this.getMaterial = getMaterial;
            this.shouldInstance = shouldInstance;
        }

        private bool shouldInstance;
        public void DoOnGameObject(GameObject go)
        {
            var renderers = go.GetComponentsInChildren<Renderer>();

            foreach (var rend in renderers)
            {
                var mats = rend.materials;
                for (int i = 0; i < mats.Length; i++)
                {
                    // getMaterial is called once per slot, so the callback may return a different
                    // material for each slot.
                    mats[i] = shouldInstance ? Object.Instantiate(getMaterial()) : getMaterial();
                }

                // The edited array must be assigned back for the new materials to take effect on
                // the renderer.
                rend.materials = mats;
            }
        }
    }
}
