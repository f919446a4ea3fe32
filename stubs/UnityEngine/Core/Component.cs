// Stand-in for Unity's UnityEngine.Component: a part of a GameObject, with the GetComponent family.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectRef;
        // Lifecycle state kept by the engine (see Engine).
        internal bool awoken;
        internal bool enableCalled;
        internal bool started;
        internal bool destroyCalled;
        internal bool inLiveList;
        internal Messages.TypeInfo messageInfo;
        internal Action updateCall;
        internal Action lateUpdateCall;
        internal Action fixedUpdateCall;

        /// <summary>
        /// A destroyed component still returns its GameObject here, and transform its Transform,
        /// since neither getter checks the destroyed flag; Unity throws MissingReferenceException
        /// on such an access.
        /// </summary>
        public GameObject gameObject
        {
            get { return gameObjectRef; }
        }

        public Transform transform
        {
            get { return gameObjectRef == null ? null : gameObjectRef.transformComponent; }
        }

        internal override string GetName()
        {
            return gameObjectRef == null ? base.GetName() : gameObjectRef.name;
        }

        internal override void SetName(string value)
        {
            if (gameObjectRef == null)
            {
                base.SetName(value);
            }
            else
            {
                gameObjectRef.name = value;
            }
        }

        public bool CompareTag(string tag)
        {
            return gameObjectRef.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return gameObjectRef.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObjectRef.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObjectRef.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return gameObjectRef.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObjectRef.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObjectRef.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            gameObjectRef.GetComponentsInChildren(false, results);
        }

        public T GetComponentInParent<T>()
        {
            return gameObjectRef.GetComponentInParent<T>(false);
        }

        public Component GetComponentInParent(Type type)
        {
            return gameObjectRef.GetComponentInParent(type);
        }

        public void SendMessage(string methodName)
        {
            gameObjectRef.SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }
    }
}
