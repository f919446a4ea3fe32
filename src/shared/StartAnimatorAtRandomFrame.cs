/*
 * Starts the Animator at a random normalized time on layer 0, so copies play out of step.
 */
using System;
using UnityEngine;

namespace shared
{
    [RequireComponent(typeof(Animator))]
    public class StartAnimatorAtRandomFrame : MonoBehaviour
    {
        public void Start()
        {
            gameObject.GetComponent<Animator>().Play(0, 0, core.Random.Range(0f, 1f));
        }
    }
}
