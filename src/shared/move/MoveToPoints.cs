using System.Collections.Generic;
using UnityEngine;
using static core.Callbacks;

namespace shared.move
{
    /// <summary>
    /// Moves its object through world positions one after another, each leg at its own speed
    /// (units per second of game time; legs beyond the speeds given use the last speed). On
    /// reaching each point its callback, if not null, runs. After the last point the component
    /// removes itself.
    /// </summary>
    public class MoveToPoints : MovementComponentBase
    {
        private List<Vector3> points;
        private List<float> speeds;
        private List<Void> onArrives;
        private int currentPoint;

        public static MoveToPoints AddTo(GameObject target, List<Vector3> points, List<float> speeds, List<Void> onArrives)
        {
            MoveToPoints mover = target.AddComponent<MoveToPoints>();
            mover.points = points;
            mover.speeds = speeds;
            mover.onArrives = onArrives;
            return mover;
        }

        public void Update()
        {
            if (!IsMovementEnabled || currentPoint >= points.Count)
            {
                return;
            }

            float speed = speeds[Mathf.Min(currentPoint, speeds.Count - 1)];
            transform.position = Vector3.MoveTowards(transform.position, points[currentPoint], speed * time.Time.deltaTime);

            if (transform.position == points[currentPoint])
            {
                Void onArrive = currentPoint < onArrives.Count ? onArrives[currentPoint] : null;
                ++currentPoint;
                if (onArrive != null)
                {
                    onArrive();
                }

                if (currentPoint >= points.Count)
                {
                    DisableMovement();
                    Destroy(this);
                }
            }
        }
    }
}
