using UnityEngine;

namespace shared
{
    /// <summary>
    /// An action on an object, such as one just spawned.
    /// </summary>
    public interface IDoOnGameObject
    {
        void DoOnGameObject(GameObject go);
    }
}
