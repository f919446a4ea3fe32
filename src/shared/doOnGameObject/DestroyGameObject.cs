/*
 * Destroys the given GameObject through Unity's Object.Destroy.
 */
using UnityEngine;

namespace shared.doOnGameObject
{
    public class DestroyGameObject : IDoOnGameObject
    {
        public void DoOnGameObject(GameObject go)
        {
            Object.Destroy(go);
        }
    }
}
