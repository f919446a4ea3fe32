/*
 * Places an object either at another transform's world position, read at the moment of each call,
 * or at a fixed local position.
 */
using UnityEngine;

namespace shared.doOnGameObject
{
    public class RepositionTransformOnGameObject : IDoOnGameObject
    {
        private Vector3 position = Vector3.zero;
        private bool isLocalPosition;
        private Transform transformForPosition;

        public RepositionTransformOnGameObject(Transform transformForGlobalPosition)
        {
            // If the given Transform is null, the world branch falls back to position, which is
            // Vector3.zero, and places the object at the world origin.
            transformForPosition = transformForGlobalPosition;
        }

        public RepositionTransformOnGameObject(Vector3 localPosition)
        {
            isLocalPosition = true;
            position = localPosition;
        }

        public void DoOnGameObject(GameObject go)
        {
            if (isLocalPosition)
            {
                go.transform.localPosition = transformForPosition != null
                    ? transformForPosition.localPosition
                    : position;
            }
            else
            {
                go.transform.position = transformForPosition != null
                    ? transformForPosition.position
                    : position;
            }
        }
    }
}
