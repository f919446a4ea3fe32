// Part of the Unity engine stand-in (not a Unity type): the live objects and their lifecycle messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        struct PendingDestroy
        {
            public Object target;
            public double due;
        }

        static readonly List<GameObject> sceneObjects = new List<GameObject>();
        static bool sceneObjectsDirty;
        static readonly List<Component> live = new List<Component>();
        static bool liveDirty;
        static readonly List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();
        /// <summary>
        /// Unity keeps no such list; here every exception passed to Report is stored, with
        /// TargetInvocationException wrappers peeled off, until Reset clears it.
        /// </summary>
        internal static readonly List<Exception> exceptions = new List<Exception>();

        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static void Register(GameObject go)
        {
            sceneObjects.Add(go);
        }

        internal static List<GameObject> SceneObjects()
        {
            Compact();
            return new List<GameObject>(sceneObjects);
        }

        static void Compact()
        {
            if (sceneObjectsDirty)
            {
                sceneObjects.RemoveAll(g => g.isDestroyed || g.isPrefab);
                sceneObjectsDirty = false;
            }
        }

        // A copy of the components that currently get Update and the other frame messages.
        internal static Component[] LiveSnapshot()
        {
            if (liveDirty)
            {
                live.RemoveAll(c =>
                {
                    c.inLiveList = c.enableCalled;
                    return !c.enableCalled;
                });
                liveDirty = false;
            }
            return live.ToArray();
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go == null)
            {
                throw new NullReferenceException("AddComponent on a destroyed GameObject.");
            }
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (type == typeof(Transform))
            {
                return go.transformComponent;
            }
            if (type == typeof(RectTransform))
            {
                return go.transformComponent as RectTransform ?? ReplaceWithRect(go);
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && go.GetComponent(needed) == null)
                    {
                        AddComponent(go, needed);
                    }
                }
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
            {
                Debug.LogError("Can't add component " + type.Name + " because one is already on " + go.name);
                return null;
            }
            Component c = Construct(type);
            c.gameObjectRef = go;
            go.components.Add(c);
            Messages.Bind(c);
            Refresh(c);
            return c;
        }

        internal static Component Construct(Type type)
        {
            try
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        static RectTransform ReplaceWithRect(GameObject go)
        {
            Transform old = go.transformComponent;
            RectTransform rt = new RectTransform();
            rt.localRotationValue = old.localRotationValue;
            rt.localScaleValue = old.localScaleValue;
            rt.parentRef = old.parentRef;
            if (old.parentRef != null)
            {
                int index = old.parentRef.children.IndexOf(old);
                old.parentRef.children[index] = rt;
            }
            foreach (Transform child in old.children)
            {
                child.parentRef = rt;
                rt.children.Add(child);
            }
            go.AttachTransform(rt);
            rt.LocalPos = old.localPositionValue;
            old.isDestroyed = true;
            return rt;
        }

        // Brings one component's Awake/OnEnable/OnDisable state in line with its object's activity.
        internal static void Refresh(Component c)
        {
            if (c.isDestroyed || c is Transform)
            {
                return;
            }
            GameObject go = c.gameObjectRef;
            bool active = go.IsLive;
            if (active && !c.awoken)
            {
                c.awoken = true;
                Messages.Call(c, c.messageInfo.Awake);
                if (c.isDestroyed)
                {
                    return;
                }
                active = go.IsLive;
            }
            Behaviour b = c as Behaviour;
            bool shouldEnable = active && (b == null || b.enabledValue);
            if (shouldEnable && !c.enableCalled)
            {
                c.enableCalled = true;
                if (!c.inLiveList)
                {
                    c.inLiveList = true;
                    live.Add(c);
                }
                Messages.Call(c, c.messageInfo.OnEnable);
            }
            else if (!shouldEnable && c.enableCalled)
            {
                c.enableCalled = false;
                liveDirty = true;
                Messages.Call(c, c.messageInfo.OnDisable);
            }
        }

        internal static void RefreshHierarchy(Transform root)
        {
            List<Transform> all = new List<Transform>();
            Hierarchy.Collect(root, all);
            foreach (Transform t in all)
            {
                GameObject go = t.gameObjectRef;
                if (go.isDestroyed)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    Refresh(c);
                }
                if (!go.IsLive)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is MonoBehaviour)
                        {
                            CoroutineScheduler.StopAll((MonoBehaviour)c);
                        }
                    }
                }
            }
        }

        internal static void SetPrefabFlag(Transform root, bool isPrefab)
        {
            List<Transform> all = new List<Transform>();
            Hierarchy.Collect(root, all);
            foreach (Transform t in all)
            {
                GameObject go = t.gameObjectRef;
                if (go.isPrefab == isPrefab)
                {
                    continue;
                }
                go.isPrefab = isPrefab;
                if (isPrefab)
                {
                    sceneObjectsDirty = true;
                    foreach (Component c in go.components)
                    {
                        if (c.enableCalled)
                        {
                            c.enableCalled = false;
                            liveDirty = true;
                        }
                        if (c is MonoBehaviour)
                        {
                            CoroutineScheduler.StopAll((MonoBehaviour)c);
                            Invoker.Cancel((MonoBehaviour)c, null);
                        }
                    }
                }
                else
                {
                    sceneObjects.Add(go);
                }
            }
            if (!isPrefab)
            {
                RefreshHierarchy(root);
            }
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            GameObject owner = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObjectRef : null);
            // Destroy on an asset or prefab returns here without a message, where Unity logs an
            // error that destroying assets is not permitted.
            if (obj.isAsset || (owner != null && owner.isPrefab))
            {
                // Assets (registered resources, prefabs, loaded files) outlive Destroy, as in Unity.
                return;
            }
            double due = t > 0f ? Time.timeExact + t : double.NegativeInfinity;
            pendingDestroys.Add(new PendingDestroy { target = obj, due = due });
        }

        // Runs the destroys that are due, including those asked for by OnDestroy on the way.
        internal static void ProcessDestroys()
        {
            double now = Time.timeExact;
            for (int guard = 0; guard < 1000; ++guard)
            {
                List<Object> due = new List<Object>();
                for (int i = pendingDestroys.Count - 1; i >= 0; --i)
                {
                    if (pendingDestroys[i].due <= now)
                    {
                        due.Add(pendingDestroys[i].target);
                        pendingDestroys.RemoveAt(i);
                    }
                }
                if (due.Count == 0)
                {
                    break;
                }
                due.Reverse();
                foreach (Object o in due)
                {
                    DestroyNow(o);
                }
            }
            Compact();
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                DestroyComponent(c);
                return;
            }
            // Other objects are only flagged here; Unity would also send a destroyed
            // ScriptableObject its OnDisable and OnDestroy messages.
            obj.isDestroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyCalled)
            {
                return;
            }
            c.destroyCalled = true;
            if (c.enableCalled)
            {
                c.enableCalled = false;
                liveDirty = true;
                Messages.Call(c, c.messageInfo.OnDisable);
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                CoroutineScheduler.StopAll(mb);
                Invoker.Cancel(mb, null);
            }
            if (c.awoken)
            {
                Messages.Call(c, c.messageInfo.OnDestroy);
            }
            c.isDestroyed = true;
            c.gameObjectRef.components.Remove(c);
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.isDestroyed || go.beingDestroyed)
            {
                return;
            }
            List<Transform> all = new List<Transform>();
            Hierarchy.Collect(go.transformComponent, all);
            foreach (Transform t in all)
            {
                t.gameObjectRef.beingDestroyed = true;
            }
            foreach (Transform t in all)
            {
                foreach (Component c in t.gameObjectRef.components.ToArray())
                {
                    if (c.enableCalled && !c.isDestroyed)
                    {
                        c.enableCalled = false;
                        liveDirty = true;
                        Messages.Call(c, c.messageInfo.OnDisable);
                    }
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        CoroutineScheduler.StopAll(mb);
                        Invoker.Cancel(mb, null);
                    }
                }
            }
            foreach (Transform t in all)
            {
                foreach (Component c in t.gameObjectRef.components.ToArray())
                {
                    if (c.awoken && !c.destroyCalled && !(c is Transform))
                    {
                        c.destroyCalled = true;
                        Messages.Call(c, c.messageInfo.OnDestroy);
                    }
                }
            }
            Transform root = go.transformComponent;
            if (root.parentRef != null)
            {
                root.parentRef.children.Remove(root);
            }
            foreach (Transform t in all)
            {
                GameObject g = t.gameObjectRef;
                g.isDestroyed = true;
                foreach (Component c in g.components)
                {
                    c.isDestroyed = true;
                }
            }
            sceneObjectsDirty = true;
        }

        internal static List<Object> FindSceneObjects(Type type, bool firstOnly)
        {
            Compact();
            List<Object> result = new List<Object>();
            bool wantsObjects = type == typeof(GameObject) || type == typeof(Object);
            foreach (GameObject go in sceneObjects)
            {
                if (go.isDestroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (wantsObjects)
                {
                    result.Add(go);
                    if (firstOnly)
                    {
                        return result;
                    }
                    if (type == typeof(GameObject))
                    {
                        continue;
                    }
                }
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c) && !c.isDestroyed)
                    {
                        result.Add(c);
                        if (firstOnly)
                        {
                            return result;
                        }
                    }
                }
            }
            return result;
        }

        internal static GameObject FindGameObject(string name)
        {
            Compact();
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject go in sceneObjects)
                {
                    if (go.name == name && go.activeInHierarchy)
                    {
                        return go;
                    }
                }
                return null;
            }
            bool rootOnly = name.StartsWith("/");
            string path = rootOnly ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject go in sceneObjects)
            {
                if (go.name != first || (rootOnly && go.transformComponent.parentRef != null))
                {
                    continue;
                }
                Transform found = slash < 0 ? go.transformComponent : go.transformComponent.Find(path.Substring(slash + 1));
                if (found != null && found.gameObjectRef.activeInHierarchy)
                {
                    return found.gameObjectRef;
                }
            }
            return null;
        }

        // Destroys every root object not kept by DontDestroyOnLoad (a single-mode scene load).
        internal static void UnloadScene()
        {
            Compact();
            foreach (GameObject go in sceneObjects.ToArray())
            {
                if (!go.isDestroyed && go.transformComponent.parentRef == null && !go.keepOnLoad)
                {
                    DestroyGameObject(go);
                }
            }
            Compact();
        }

        // Start for components enabled but not yet started; repeats for ones that Start creates.
        internal static void RunStarts()
        {
            for (int pass = 0; pass < 100; ++pass)
            {
                bool any = false;
                foreach (Component c in LiveSnapshot())
                {
                    if (c.enableCalled && !c.started)
                    {
                        any = true;
                        c.started = true;
                        Messages.Call(c, c.messageInfo.Start);
                    }
                }
                if (!any)
                {
                    break;
                }
            }
        }

        internal static void RunFixedUpdate()
        {
            foreach (Component c in LiveSnapshot())
            {
                if (c.fixedUpdateCall != null && c.enableCalled && c.started)
                {
                    Messages.Run(c.fixedUpdateCall);
                }
            }
        }

        internal static void RunUpdate()
        {
            foreach (Component c in LiveSnapshot())
            {
                if (c.updateCall != null && c.enableCalled && c.started)
                {
                    Messages.Run(c.updateCall);
                }
            }
        }

        internal static void RunLateUpdate()
        {
            foreach (Component c in LiveSnapshot())
            {
                if (c.lateUpdateCall != null && c.enableCalled && c.started)
                {
                    Messages.Run(c.lateUpdateCall);
                }
            }
        }

        internal static void RunApplicationQuit()
        {
            foreach (GameObject go in SceneObjects())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.isDestroyed && c.messageInfo != null)
                    {
                        Messages.Call(c, c.messageInfo.OnApplicationQuit);
                    }
                }
            }
        }

        // Drops every object: scene objects get OnDisable/OnDestroy, prefabs and assets just go.
        internal static void Reset()
        {
            Compact();
            foreach (GameObject go in sceneObjects.ToArray())
            {
                if (!go.isDestroyed && go.transformComponent.parentRef == null)
                {
                    DestroyGameObject(go);
                }
            }
            foreach (GameObject go in sceneObjects)
            {
                go.isDestroyed = true;
            }
            sceneObjects.Clear();
            sceneObjectsDirty = false;
            live.Clear();
            liveDirty = false;
            pendingDestroys.Clear();
            exceptions.Clear();
        }
    }
}
