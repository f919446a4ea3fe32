/*
 * Shakes a camera after a burst by stepping it through a short queue of shrinking random offsets
 * around its first recorded position. Each step is one 0.05-second lerp, and the last step lands
 * back on that position.
 */
using UnityEngine;
using core;
using shared;
using System.Collections.Generic;
using time;

namespace minigame.BalloonBrouhaha
{
    public class BurstScreenShake : MonoBehaviour
    {
        [SerializeField]
        private Camera myCamera;
        private bool isMoving;

        private Vector3? origPos;

        private Queue<Vector3> shakeDirs = new Queue<Vector3>();
        
        public void Activate()
        {
            // The origin is captured only once, so a burst during a shake doesn't adopt a
            // displaced position as home.
            if (!origPos.HasValue)
            {
                origPos = myCamera.transform.position;
            }
            shakeDirs.Clear();
            // i doubles through 1, 2, 4 and 8, giving offsets of length 1.5, 0.75, 0.375 and
            // 0.1875; the zero offset after them returns the camera home.
            for (int i = 1; i <= 8; i +=i)
            {
                shakeDirs.Enqueue(core.Random.RangeVector(-Vector3.one.MultiplyBy(1,0,1), (Vector3.one)).normalized * 1.5f / i);
            }
            shakeDirs.Enqueue(Vector3.zero);
        }

        public void Update()
        {
            if (shakeDirs.Count > 0 && !isMoving)
            {
                StartCoroutine(Coroutines.LerpPosition(myCamera.transform, origPos.Value + shakeDirs.Dequeue(), true, 0.05f, false, null, delegate{ isMoving = false; }));
                isMoving = true;
            }
        }
    }
}
