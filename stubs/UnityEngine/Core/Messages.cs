// Part of the Unity engine stand-in (not a Unity type): finds message methods by name, cached per type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        internal sealed class TypeInfo
        {
            public MethodInfo Awake;
            public MethodInfo OnEnable;
            public MethodInfo Start;
            public MethodInfo FixedUpdate;
            public MethodInfo Update;
            public MethodInfo LateUpdate;
            public MethodInfo OnDisable;
            public MethodInfo OnDestroy;
            public MethodInfo OnApplicationQuit;
            public readonly Dictionary<string, List<MethodInfo>> byName = new Dictionary<string, List<MethodInfo>>();
        }

        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, TypeInfo> infos = new Dictionary<Type, TypeInfo>();

        static bool IsEngineBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component)
                || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
        }

        internal static TypeInfo Info(Type type)
        {
            TypeInfo info;
            if (!infos.TryGetValue(type, out info))
            {
                info = new TypeInfo();
                info.Awake = FindParameterless(type, "Awake");
                info.OnEnable = FindParameterless(type, "OnEnable");
                info.Start = FindParameterless(type, "Start");
                info.FixedUpdate = FindParameterless(type, "FixedUpdate");
                info.Update = FindParameterless(type, "Update");
                info.LateUpdate = FindParameterless(type, "LateUpdate");
                info.OnDisable = FindParameterless(type, "OnDisable");
                info.OnDestroy = FindParameterless(type, "OnDestroy");
                info.OnApplicationQuit = FindParameterless(type, "OnApplicationQuit");
                infos[type] = info;
            }
            return info;
        }

        static MethodInfo FindParameterless(Type type, string name)
        {
            for (Type t = type; !IsEngineBase(t); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
                if (m != null && !m.IsGenericMethodDefinition)
                {
                    return m;
                }
            }
            return null;
        }

        // Every method of that name, most derived first.
        static List<MethodInfo> FindAll(Component c, string name)
        {
            TypeInfo info = c.messageInfo ?? Info(c.GetType());
            List<MethodInfo> list;
            if (!info.byName.TryGetValue(name, out list))
            {
                list = new List<MethodInfo>();
                for (Type t = c.GetType(); !IsEngineBase(t); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                        {
                            list.Add(m);
                        }
                    }
                }
                info.byName[name] = list;
            }
            return list;
        }

        static Action MakeCall(Component c, MethodInfo m)
        {
            if (m == null || m.ReturnType != typeof(void))
            {
                // A non-void Update, LateUpdate or FixedUpdate is wrapped to go through Call, so
                // one that returns IEnumerator starts a new coroutine every time it runs; Unity
                // does not run these messages as coroutines.
                return m == null ? null : () => Call(c, m);
            }
            return (Action)Delegate.CreateDelegate(typeof(Action), c, m);
        }

        internal static void Bind(Component c)
        {
            TypeInfo info = Info(c.GetType());
            c.messageInfo = info;
            c.updateCall = MakeCall(c, info.Update);
            c.lateUpdateCall = MakeCall(c, info.LateUpdate);
            c.fixedUpdateCall = MakeCall(c, info.FixedUpdate);
        }

        internal static void Run(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }
        }

        // Calls a message; one that returns IEnumerator (such as a coroutine Start) runs as a coroutine.
        internal static void Call(Component c, MethodInfo m)
        {
            if (m == null)
            {
                return;
            }
            Invoke(c, m, null);
        }

        static object Invoke(Component c, MethodInfo m, object[] args)
        {
            object result;
            try
            {
                result = m.Invoke(c, args);
            }
            catch (Exception e)
            {
                Engine.Report(e);
                return null;
            }
            IEnumerator routine = result as IEnumerator;
            MonoBehaviour mb = c as MonoBehaviour;
            if (routine != null && mb != null)
            {
                CoroutineScheduler.Start(mb, routine);
            }
            return result;
        }

        static MethodInfo Pick(Component c, string name, object value, out object[] args)
        {
            args = null;
            MethodInfo noArgs = null;
            foreach (MethodInfo m in FindAll(c, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1)
                {
                    Type pt = ps[0].ParameterType;
                    if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value))
                    {
                        args = new object[] { value };
                        return m;
                    }
                }
                else if (noArgs == null)
                {
                    noArgs = m;
                }
            }
            return noArgs;
        }

        // SendMessage: calls the method on every component of the object that has it.
        internal static bool Send(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (c.isDestroyed || c is Transform)
                {
                    continue;
                }
                object[] args;
                MethodInfo m = Pick(c, name, value, out args);
                if (m != null)
                {
                    received = true;
                    Invoke(c, m, args);
                }
            }
            return received;
        }

        // Invoke by name: the method with no parameters.
        internal static bool CallByName(Component c, string name)
        {
            object[] args;
            MethodInfo m = Pick(c, name, null, out args);
            if (m == null || args != null)
            {
                Debug.LogError("Trying to Invoke method: " + c.GetType().Name + "." + name + " couldn't be called.");
                return false;
            }
            Invoke(c, m, null);
            return true;
        }
    }
}
