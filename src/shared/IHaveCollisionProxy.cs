using UnityEngine;

namespace shared
{
    /// <summary>
    /// Receives the collisions that a CollisionProxy on another object reports, with that proxy's
    /// args, so one handler can tell several proxies apart.
    /// </summary>
    public interface IHaveCollisionProxy
    {
        void HandleCollisionEnter(GameObject other, string args);

        void HandleCollisionExit(GameObject other, string args);
    }
}
