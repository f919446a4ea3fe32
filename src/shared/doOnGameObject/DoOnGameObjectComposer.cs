/*
 * Combines several IDoOnGameObject actions into one and runs them on the same object in the order
 * they were passed to the constructor.
 */
using UnityEngine;

namespace shared.doOnGameObject
{
    public class DoOnGameObjectComposer : IDoOnGameObject
    {
        private IDoOnGameObject[] doOnGameObject;

        public DoOnGameObjectComposer(params IDoOnGameObject[] doOnGameObject)
        {
            this.doOnGameObject = doOnGameObject;
        }

        public void DoOnGameObject(GameObject go)
        {
            for (int i = 0; i < doOnGameObject.Length; i++)
            {
                doOnGameObject[i].DoOnGameObject(go);
            }
        }
    }
}
