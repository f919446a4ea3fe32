using System;

namespace UnityEngine
{
    /// <summary>
    /// Component lookups that fail loudly, and lookups along the hierarchy that Unity lacks.
    /// </summary>
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Throws when the object has no T, instead of returning null.
        /// </summary>
        public static T GetComponentOrThrow<T>(this GameObject gameObject)
        {
            return ThrowIfMissing(gameObject.GetComponent<T>(), gameObject, "on");
        }

        /// <summary>
        /// Looks on the object and then its children, depth first, as GetComponentInChildren does;
        /// throws when none has a T.
        /// </summary>
        public static T GetComponentInChildrenOrThrow<T>(this GameObject gameObject)
        {
            return ThrowIfMissing(gameObject.GetComponentInChildren<T>(), gameObject, "in or under");
        }

        /// <summary>
        /// The T on the object's direct parent only; default when there is no parent or it has
        /// none.
        /// </summary>
        public static T GetComponentInImmediateParent<T>(this GameObject gameObject)
        {
            Transform parent = gameObject.transform.parent;
            return parent == null ? default(T) : parent.GetComponent<T>();
        }

        public static T GetComponentInImmediateParentOrThrow<T>(this GameObject gameObject)
        {
            return ThrowIfMissing(gameObject.GetComponentInImmediateParent<T>(), gameObject, "on the parent of");
        }

        /// <summary>
        /// Looks on the object and its siblings, then on its parent and the parent's siblings, and so
        /// on for parentLevels levels up. With parentLevels 1: the object, its siblings, its parent,
        /// and the parent's siblings. The first T found wins; default when none.
        /// </summary>
        public static T GetComponentInParentOrSiblings<T>(this GameObject gameObject, int parentLevels)
        {
            Transform current = gameObject.transform;
            for (int level = 0; level <= parentLevels && current != null; level++)
            {
                T found = current.GetComponent<T>();
                if (!IsMissing(found))
                {
                    return found;
                }

                Transform parent = current.parent;
                if (parent != null)
                {
                    for (int i = 0; i < parent.childCount; i++)
                    {
                        Transform sibling = parent.GetChild(i);
                        if (sibling == current)
                        {
                            continue;
                        }
                        found = sibling.GetComponent<T>();
                        if (!IsMissing(found))
                        {
                            return found;
                        }
                    }
                }
                current = parent;
            }
            return default(T);
        }

        /// <summary>
        /// Deactivates the object at once, so it stops colliding and showing this frame, and
        /// destroys it at the end of the frame.
        /// </summary>
        public static void DisableDestroy(this GameObject gameObject)
        {
            gameObject.SetActive(false);
            Object.Destroy(gameObject);
        }

        private static bool IsMissing<T>(T component)
        {
            // A destroyed component compares equal to null only through UnityEngine.Object's
            // operator, which an unconstrained T does not use.
            Object asObject = component as Object;
            return component == null || (asObject is object && asObject == null);
        }

        private static T ThrowIfMissing<T>(T component, GameObject gameObject, string where)
        {
            if (IsMissing(component))
            {
                throw new InvalidOperationException(string.Format("No {0} found {1} \"{2}\".", typeof(T).Name, where, gameObject.name));
            }
            return component;
        }
    }
}
