/*
 * Adapts a delegate to IDoOnGameObject, so any lambda that takes a GameObject can be used wherever
 * such an action is expected, including inside a composer.
 */
using UnityEngine;

namespace shared.doOnGameObject
{
    public class AnonymousAcceptingGameObject : IDoOnGameObject
    {
        private AcceptGameObject doOnGameObject;

        public AnonymousAcceptingGameObject(AcceptGameObject doOnGameObject)
        {
            this.doOnGameObject = doOnGameObject;
        }

        public void DoOnGameObject(GameObject go)
        {
            doOnGameObject(go);
        }

        public delegate void AcceptGameObject(GameObject go);
    }
}
