/*
 * Makes a UI group see-through while anything overlaps it. Collision callbacks keep a list of
 * distinct overlapping objects. Update moves alpha at 5 per second of scaled time: down to
 * alphaToFadeTo while the list is non-empty, and back up to 1 when it empties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using shared;
using time;

namespace ui
{
    public class FadeWhileInFrontOf : MonoBehaviour, IHaveCollisionProxy
    {
        [SerializeField]
        private CanvasGroup myCanvasGroup = null;
        private List<GameObject> colliding = new List<GameObject>();
        [SerializeField]
        private float alphaToFadeTo = 0.3f;
        private float myAlpha = 1f;

        public void HandleCollisionEnter(GameObject other, string args)
        {
            if(!colliding.Contains(other))
                colliding.Add(other);
        }

        public void HandleCollisionExit(GameObject other, string args)
        {
            colliding.Remove(other);
        }

        public void Update()
        {
            if (colliding.Count > 0 && myAlpha > alphaToFadeTo)
            {
                // Example: fading from 1 to the default 0.3 takes 0.14 seconds; the scaled delta
                // means no change while paused.
                myAlpha = Mathf.Max(myAlpha - time.Time.deltaTime * 5, alphaToFadeTo);
            }
            else if(colliding.Count == 0 && myAlpha < 1f)
            {
                myAlpha = Mathf.Min(myAlpha + time.Time.deltaTime * 5, 1f);
            }
            myCanvasGroup.alpha = myAlpha;
        }
    }
}
