using System.Collections.Generic;
using UnityEngine;

namespace shared
{
    /// <summary>
    /// Sits on a collider and passes what touches it on to handlers elsewhere: those set in the
    /// scene (behaviours that are IHaveCollisionProxy) and those added with RegisterHandler.
    /// </summary>
    public class CollisionProxy : CollisionBehaviour
    {
        [SerializeField, Tooltip("Behaviours implementing IHaveCollisionProxy; others are ignored.")]
        private List<MonoBehaviour> handlers = new List<MonoBehaviour>();

        [SerializeField, Tooltip("Handed to every handler with each collision, to tell proxies apart.")]
        private string args;

        private List<IHaveCollisionProxy> registeredHandlers = new List<IHaveCollisionProxy>();

        /// <summary>
        /// Adds a handler once; adding it again does nothing.
        /// </summary>
        public void RegisterHandler(IHaveCollisionProxy handler)
        {
            if (!registeredHandlers.Contains(handler))
            {
                registeredHandlers.Add(handler);
            }
        }

        protected override void HandleCollisionEnter(GameObject other)
        {
            foreach (IHaveCollisionProxy handler in CurrentHandlers())
            {
                handler.HandleCollisionEnter(other, args);
            }
        }

        protected override void HandleCollisionExit(GameObject other)
        {
            foreach (IHaveCollisionProxy handler in CurrentHandlers())
            {
                handler.HandleCollisionExit(other, args);
            }
        }

        /// <summary>
        /// A snapshot, so handlers may register others while being called; destroyed behaviours are
        /// left out.
        /// </summary>
        private List<IHaveCollisionProxy> CurrentHandlers()
        {
            List<IHaveCollisionProxy> current = new List<IHaveCollisionProxy>();
            for (int i = 0; i < handlers.Count; i++)
            {
                if (handlers[i] != null && handlers[i] is IHaveCollisionProxy)
                {
                    current.Add((IHaveCollisionProxy)handlers[i]);
                }
            }
            current.AddRange(registeredHandlers);
            return current;
        }
    }
}
