/*
 * Shows or hides together every Renderer found under this object when it awoke, following this
 * component's own enabled state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace shared
{
    public class RendererGroup : MonoBehaviour
    {
        List<Renderer> renderers;

        public void Awake()
        {
            // Collected once, so renderers added later, or on children inactive at this moment,
            // are never switched.
            renderers = new List<Renderer>(GetComponentsInChildren<Renderer>());
        }

        public void OnEnable()
        {
            for (int i = 0; i < renderers.Count; ++i)
            {
                renderers[i].enabled = true;
            }
        }

        public void OnDisable()
        {
            for (int i = 0; i < renderers.Count; ++i)
            {
                renderers[i].enabled = false;
            }
        }
    }
}
