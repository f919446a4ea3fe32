// Stand-in for Unity's UnityEngine.Object: names, ids, destroyed-equals-null, Destroy/Instantiate/Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Ids here count up from 1 for every object, while Unity gives objects made at run time
        /// negative ids.
        /// </summary>
        static int nextInstanceId = 1;

        readonly int instanceId;
        string objectName = "";
        internal bool isDestroyed;
        // An asset the host registered or Resources gave out: Destroy leaves it alone, as Unity does.
        internal bool isAsset;

        public Object()
        {
            instanceId = nextInstanceId++;
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return objectName;
        }

        internal virtual void SetName(string value)
        {
            objectName = value ?? "";
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && o == null)
            {
                return false;
            }
            return this == o;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.isDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            Engine.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj))
            {
                return;
            }
            if (obj.isAsset && !allowDestroyingAssets)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            Engine.DestroyNow(obj);
        }

        /// <summary>
        /// Any GameObject gets keepOnLoad, root or not, and so does the GameObject of any
        /// component; Unity only warns for a GameObject that is not a scene root and leaves it
        /// alone.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                go.keepOnLoad = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, true, position, rotation);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            List<Object> found = Engine.FindSceneObjects(type, true);
            return found.Count > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<Object> found = Engine.FindSceneObjects(typeof(T), false);
            T[] result = new T[found.Count];
            for (int i = 0; i < found.Count; ++i)
            {
                result[i] = (T)found[i];
            }
            return result;
        }
    }
}
