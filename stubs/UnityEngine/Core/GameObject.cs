// Stand-in for Unity's UnityEngine.GameObject: components, activation, tags and layers, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool activeSelfValue = true;
        internal bool keepOnLoad;
        internal bool isPrefab;
        internal bool beingDestroyed;
        string tagValue = "Untagged";

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            bool wantsRect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            AttachTransform(wantsRect ? new RectTransform() : new Transform());
            Engine.Register(this);
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                {
                    AddComponent(t);
                }
            }
        }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            if (withTransform)
            {
                AttachTransform(new Transform());
                Engine.Register(this);
            }
        }

        internal void AttachTransform(Transform t)
        {
            t.gameObjectRef = this;
            transformComponent = t;
            if (components.Count > 0 && components[0] is Transform)
            {
                components[0] = t;
            }
            else
            {
                components.Insert(0, t);
            }
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (isDestroyed)
                {
                    return false;
                }
                for (Transform t = transformComponent; t != null; t = t.parentRef)
                {
                    if (!t.gameObjectRef.activeSelfValue)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        // Active in a scene (not a prefab): the objects that get messages.
        internal bool IsLive
        {
            get { return !isPrefab && activeInHierarchy; }
        }

        public void SetActive(bool value)
        {
            // Once isDestroyed is set, this call does nothing; Unity throws
            // MissingReferenceException when SetActive is called on a destroyed GameObject.
            if (activeSelfValue == value || isDestroyed)
            {
                return;
            }
            activeSelfValue = value;
            Engine.RefreshHierarchy(transformComponent);
        }

        public string tag
        {
            get { return tagValue; }
            // Any string is stored here, and null or empty becomes Untagged; Unity throws when the
            // tag is not defined in the Tag Manager.
            set { tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        /// <summary>
        /// Any int is stored here; Unity's setter accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }

        public bool CompareTag(string tag)
        {
            // This only compares strings, so an undefined tag just gives false; Unity reports an
            // error for a tag that is not defined.
            return tagValue == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in components)
            {
                if (c is T)
                {
                    result.Add((T)(object)c);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = Hierarchy.FirstInChildren(transformComponent, typeof(T), includeInactive);
            return c == null ? default(T) : (T)(object)c;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            GetComponentsInChildren(includeInactive, result);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            List<Component> found = new List<Component>();
            Hierarchy.AllInChildren(transformComponent, typeof(T), includeInactive, found);
            foreach (Component c in found)
            {
                results.Add((T)(object)c);
            }
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            Component c = Hierarchy.FirstInParents(transformComponent, typeof(T), includeInactive);
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponentInParent(Type type)
        {
            return Hierarchy.FirstInParents(transformComponent, type, false);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Messages.Send(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            return Engine.FindGameObject(name);
        }
    }
}
