/*
 * Gives the object the name fixed at construction.
 */
using UnityEngine;

namespace shared.doOnGameObject
{
    public class RenameGameObject : IDoOnGameObject
    {
        private string newName;

        public RenameGameObject(string name)
        {
            newName = name;
        }

        public void DoOnGameObject(GameObject go)
        {
            go.name = newName;
        }
    }
}
