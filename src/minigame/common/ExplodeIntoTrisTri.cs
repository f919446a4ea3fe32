/*
 * Animates one mesh piece under a shared parent: it moves the piece toward its mesh center
 * multiplied per axis by speed, and after a random delay shrinks it to zero. The piece flagged as
 * first destroys the shared parent once its movement ends. One overload moves in a single step;
 * the other chains several steps, each lasting a fraction of the lifetime.
 */
using shared;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace minigame.common
{
    public class ExplodeIntoTrisTri : MonoBehaviour
    {
        /// <summary>
        /// One step of the chained move: a per-axis speed and the fraction of the lifetime it
        /// lasts.
        /// </summary>
        public struct SpeedTick
        {
            public Vector3 speed;
            public float durationNormalized;
            public SpeedTick(Vector3 speed, float durationNormalized)
            {
                this.speed = speed;
                this.durationNormalized = durationNormalized;
            }
        }

        public void Initialize(Vector3 speed, float lifetime, bool isFirst)
        {
            Vector3 center = GetComponent<MeshFilter>().mesh.bounds.center;
            StartCoroutine(Coroutines.LerpPosition(transform, center.MultiplyBy(speed.x, speed.y, speed.z), true, lifetime, true, null, () =>
            {
                if (isFirst)
                {
                    Destroy(transform.parent.gameObject);
                }
            }));
            // Waits lifetime/3 to lifetime/2, e.g. 2 to 3 s for a 6 s lifetime, then shrinks over
            // 3 s, so shrinking ends by the lifetime.
            this.StartCoroutineSequence(new IEnumerator[] {
                Coroutines.DoIn(lifetime / core.Random.Range(2f, 3f), () => {}),
                Coroutines.LerpScale(transform, Vector3.zero, lifetime / 2)
            });
        }

        /// <summary>
        /// Each step's target is the mesh center scaled per axis by speed times that step's
        /// duration; with a 4 s lifetime, durationNormalized 0.5 gives a 2 s step and doubles the
        /// speed.
        /// </summary>
        public void Initialize(float lifetime, bool isFirst, params SpeedTick[] speeds)
        {
            Vector3 center = GetComponent<MeshFilter>().mesh.bounds.center;
            Vector3[] normals = GetComponent<MeshFilter>().mesh.normals;
            Vector3 movement = center;
            List<IEnumerator> sequence = new List<IEnumerator>();
            for (int i = 0; i < speeds.Length; i++)
            {
                float durationI = speeds[i].durationNormalized * lifetime;
                Vector3 speedI = speeds[i].speed * durationI;
                // Copied so each callback sees its own index, not the loop variable's final value.
                int iLocal = i;
                IEnumerator lerpI = Coroutines.LerpPosition(transform, movement.MultiplyBy(speedI.x, speedI.y, speedI.z), true, durationI, true, null, () =>
                {
                    // Only the last step of the first piece removes the parent, after the whole
                    // chain has run.
                    if (isFirst && iLocal == (speeds.Length - 1))
                    {
                        Destroy(transform.parent.gameObject);
                    }
                });
                sequence.Add(lerpI);
            }
            // Movement and shrinking run as two sequences at the same time.
            this.StartCoroutineSequence(sequence.ToArray());
            this.StartCoroutineSequence(new IEnumerator[] {
                Coroutines.DoIn(lifetime / core.Random.Range(2f, 3f), () => {}),
                Coroutines.LerpScale(transform, Vector3.zero, lifetime / 2)
            });
        }
    }
}
