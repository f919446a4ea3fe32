// Part of the Unity engine stand-in (not a Unity type): Instantiate's copy of objects and their serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engineAssembly = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.isDestroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceGo = original as GameObject;
            if (sourceGo == null && original is Component)
            {
                sourceGo = ((Component)original).gameObjectRef;
            }
            if (sourceGo == null)
            {
                return CloneAsset(original);
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Transform> sources = new List<Transform>();
            Hierarchy.Collect(sourceGo.transformComponent, sources);
            foreach (Transform st in sources)
            {
                GameObject sg = st.gameObjectRef;
                GameObject cg = new GameObject(sg.name, false);
                cg.activeSelfValue = sg.activeSelfValue;
                cg.tag = sg.tag;
                cg.layer = sg.layer;
                cg.isPrefab = true;
                cg.AttachTransform(st is RectTransform ? new RectTransform() : new Transform());
                map[sg] = cg;
                foreach (Component sc in sg.components)
                {
                    Component cc;
                    if (sc is Transform)
                    {
                        cc = cg.transformComponent;
                    }
                    else
                    {
                        cc = Engine.Construct(sc.GetType());
                        cc.gameObjectRef = cg;
                        if (sc is Behaviour)
                        {
                            ((Behaviour)cc).enabledValue = ((Behaviour)sc).enabledValue;
                        }
                        cg.components.Add(cc);
                    }
                    map[sc] = cc;
                }
            }
            foreach (Transform st in sources)
            {
                Transform ct = (Transform)map[st];
                ct.localRotationValue = st.localRotationValue;
                ct.localScaleValue = st.localScaleValue;
                if (st != sourceGo.transformComponent)
                {
                    ct.parentRef = (Transform)map[st.parentRef];
                    ct.parentRef.children.Add(ct);
                }
            }
            foreach (Transform st in sources)
            {
                foreach (Component sc in st.gameObjectRef.components)
                {
                    Component cc = (Component)map[sc];
                    CopyFields(sc, cc, sc.GetType(), map, 0);
                    if (!(cc is Transform))
                    {
                        Messages.Bind(cc);
                    }
                }
                // Local positions last: a RectTransform's depends on its parent's rect.
                ((Transform)map[st]).LocalPos = st.LocalPos;
            }

            GameObject cloneGo = (GameObject)map[sourceGo];
            Transform root = cloneGo.transformComponent;
            cloneGo.name = sourceGo.name + "(Clone)";
            Transform sourceRoot = sourceGo.transformComponent;
            if (position.HasValue)
            {
                root.LocalPos = position.Value;
                root.localRotationValue = rotation.Value;
            }
            else if (parent == null || worldSpace)
            {
                root.LocalPos = sourceRoot.position;
                root.localRotationValue = sourceRoot.rotation;
            }
            foreach (Transform ct in EnumerateClones(sources, map))
            {
                ct.gameObjectRef.isPrefab = false;
                Engine.Register(ct.gameObjectRef);
            }
            if (parent != null)
            {
                Vector3 localScale = root.localScaleValue;
                root.SetParent(parent, worldSpace || position.HasValue);
                if (!(worldSpace || position.HasValue))
                {
                    root.localScaleValue = localScale;
                }
            }
            if (parent != null && parent.gameObjectRef.isPrefab)
            {
                Engine.SetPrefabFlag(root, true);
            }
            else
            {
                Engine.RefreshHierarchy(root);
            }
            return map[original];
        }

        static IEnumerable<Transform> EnumerateClones(List<Transform> sources, Dictionary<Object, Object> map)
        {
            foreach (Transform st in sources)
            {
                yield return (Transform)map[st];
            }
        }

        // An asset (material, texture, mesh…): every field copied, collections copied element by element.
        static Object CloneAsset(Object original)
        {
            Object clone = (Object)MemberwiseCloneOf(original);
            CopyFields(original, clone, original.GetType(), new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), 0);
            clone.isDestroyed = false;
            clone.isAsset = false;
            SetInstanceId(clone);
            clone.name = original.name + "(Clone)";
            return clone;
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly FieldInfo instanceIdField = typeof(Object).GetField("instanceId", BindingFlags.Instance | BindingFlags.NonPublic);

        static object MemberwiseCloneOf(object o)
        {
            return memberwiseClone.Invoke(o, null);
        }

        static void SetInstanceId(Object o)
        {
            instanceIdField.SetValue(o, new Object().GetInstanceID());
        }

        static bool IsEngineType(Type t)
        {
            return t.Assembly == engineAssembly;
        }

        static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] result;
            if (!fieldCache.TryGetValue(type, out result))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                    && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
                {
                    bool engine = IsEngineType(t);
                    foreach (FieldInfo f in t.GetFields(Fields))
                    {
                        if ((f.IsInitOnly && !engine) || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)
                            || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        {
                            continue;
                        }
                        if (!engine && !((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType)))
                        {
                            continue;
                        }
                        if (t.IsValueType && engine && IsPlainValue(f.FieldType))
                        {
                            continue;
                        }
                        list.Add(f);
                    }
                }
                result = list.ToArray();
                fieldCache[type] = result;
            }
            return result;
        }

        // Copied by the struct copy itself: primitives, enums and structs made only of those.
        static bool IsPlainValue(Type t)
        {
            if (t.IsPrimitive || t.IsEnum)
            {
                return true;
            }
            if (!t.IsValueType)
            {
                return false;
            }
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.FieldType != t && !IsPlainValue(f.FieldType))
                {
                    return false;
                }
            }
            return true;
        }

        static bool IsMarkedSerializable(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableElement(t.GetGenericArguments()[0]);
            }
            return IsSerializableElement(t);
        }

        static bool IsSerializableElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray || t.IsInterface || t.IsAbstract || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                return false;
            }
            return IsEngineType(t) || IsMarkedSerializable(t) && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace != "System"
                && (t.Namespace == null || !t.Namespace.StartsWith("System."));
        }

        static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in FieldsOf(type))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // Null stays null here, while Unity gives a null field of a [Serializable] class type
            // a new instance when it copies.
            if (value == null)
            {
                return null;
            }
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = value.GetType();
            // Past depth ten the nested object is shared with the source; Unity stops serializing
            // past its depth limit of ten.
            if (t.IsPrimitive || t.IsEnum || value is string || depth > 10)
            {
                return value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                if (array.Rank == 1)
                {
                    for (int i = 0; i < copy.Length; ++i)
                    {
                        copy.SetValue(CopyValue(copy.GetValue(i), map, depth + 1), i);
                    }
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    copy.Add(CopyValue(item, map, depth + 1));
                }
                return copy;
            }
            if (t.IsGenericType && t.Namespace == "System.Collections.Generic")
            {
                try
                {
                    return Activator.CreateInstance(t, value);
                }
                catch (MissingMethodException)
                {
                    return value;
                }
            }
            if (value is Delegate || t.Namespace == "System" || (t.Namespace != null && t.Namespace.StartsWith("System.")))
            {
                return value;
            }
            if (!IsEngineType(t) && !IsMarkedSerializable(t))
            {
                return value;
            }
            if (t.IsValueType && FieldsOf(t).Length == 0)
            {
                return value;
            }
            object clone = t.IsValueType ? MemberwiseCloneOf(value) : NewInstance(t, value);
            CopyFields(value, clone, t, map, depth + 1);
            return clone;
        }

        // A [Serializable] class is built as Unity builds it: constructor first, then the serialized fields.
        static object NewInstance(Type t, object source)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                try
                {
                    return Activator.CreateInstance(t, true);
                }
                catch (TargetInvocationException)
                {
                }
            }
            return MemberwiseCloneOf(source);
        }
    }
}
