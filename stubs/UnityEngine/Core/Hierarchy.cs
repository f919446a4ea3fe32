// Part of the Unity engine stand-in (not a Unity type): walks transform hierarchies for the GetComponent family.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Hierarchy
    {
        // The transform and everything under it, depth first, parents before children.
        internal static void Collect(Transform root, List<Transform> into)
        {
            into.Add(root);
            for (int i = 0; i < root.children.Count; ++i)
            {
                Collect(root.children[i], into);
            }
        }

        internal static Component FirstInChildren(Transform root, Type type, bool includeInactive)
        {
            if (!includeInactive && !root.gameObjectRef.activeInHierarchy)
            {
                return null;
            }
            foreach (Component c in root.gameObjectRef.components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            foreach (Transform child in root.children)
            {
                Component found = FirstInChildren(child, type, includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal static void AllInChildren(Transform root, Type type, bool includeInactive, List<Component> into)
        {
            if (!includeInactive && !root.gameObjectRef.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in root.gameObjectRef.components)
            {
                if (type.IsInstanceOfType(c))
                {
                    into.Add(c);
                }
            }
            foreach (Transform child in root.children)
            {
                AllInChildren(child, type, includeInactive, into);
            }
        }

        internal static Component FirstInParents(Transform start, Type type, bool includeInactive)
        {
            for (Transform t = start; t != null; t = t.parentRef)
            {
                if (!includeInactive && !t.gameObjectRef.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in t.gameObjectRef.components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        return c;
                    }
                }
            }
            return null;
        }
    }
}
