// Stand-in for Unity's UnityEngine.Resources: registered assets, data files under Resources/, else blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly List<string> registrationOrder = new List<string>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static Dictionary<string, string> files;

        static string Normalize(string path)
        {
            path = path.Replace('\\', '/').Trim('/');
            return path;
        }

        internal static void Register(string path, Object asset)
        {
            path = Normalize(path);
            if (!registered.ContainsKey(path))
            {
                registrationOrder.Add(path);
            }
            registered[path] = asset;
            asset.isAsset = true;
            GameObject go = asset as GameObject;
            if (go == null && asset is Component)
            {
                go = ((Component)asset).gameObjectRef;
            }
            if (go != null)
            {
                go.isAsset = true;
                Engine.SetPrefabFlag(go.transformComponent, true);
            }
        }

        internal static void Reset()
        {
            foreach (Object o in registered.Values)
            {
                MarkGone(o);
            }
            foreach (Object o in loaded.Values)
            {
                MarkGone(o);
            }
            registered.Clear();
            registrationOrder.Clear();
            loaded.Clear();
            files = null;
        }

        static void MarkGone(Object o)
        {
            GameObject go = o as GameObject ?? (o is Component ? ((Component)o).gameObjectRef : null);
            if (go != null)
            {
                List<Transform> all = new List<Transform>();
                Hierarchy.Collect(go.transformComponent, all);
                foreach (Transform t in all)
                {
                    t.gameObjectRef.isDestroyed = true;
                    foreach (Component c in t.gameObjectRef.components)
                    {
                        c.isDestroyed = true;
                    }
                }
            }
            o.isDestroyed = true;
        }

        // Files under <base>/Resources by their path without extension.
        static Dictionary<string, string> Files()
        {
            if (files == null)
            {
                files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                string root = Path.Combine(AppContext.BaseDirectory, "Resources");
                if (Directory.Exists(root))
                {
                    // Any file next to the program under Resources, of any extension but .meta,
                    // loads as a TextAsset; Unity reads only assets packed into the build and
                    // imports only certain text and .bytes extensions as TextAsset.
                    foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                    {
                        if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        string rel = Path.GetRelativePath(root, file).Replace('\\', '/');
                        string key = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                        if (!files.ContainsKey(key))
                        {
                            files[key] = file;
                        }
                    }
                }
            }
            return files;
        }

        static Object AsType(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset))
            {
                return asset;
            }
            GameObject go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type))
            {
                return go.GetComponent(type);
            }
            return null;
        }

        static TextAsset LoadFile(string key)
        {
            string file;
            if (!Files().TryGetValue(key, out file))
            {
                return null;
            }
            Object cached;
            if (loaded.TryGetValue("file:" + key, out cached))
            {
                return (TextAsset)cached;
            }
            TextAsset asset = new TextAsset(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file));
            asset.isAsset = true;
            loaded["file:" + key] = asset;
            return asset;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = Normalize(path);
            Object asset;
            if (registered.TryGetValue(key, out asset) && !asset.isDestroyed)
            {
                Object typed = AsType(asset, systemTypeInstance);
                if (typed != null)
                {
                    return typed;
                }
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset text = LoadFile(key);
                if (text != null)
                {
                    return text;
                }
            }
            // Unity returns null for a path with no asset; here a miss gives null only when
            // TextAsset itself is asked for, and any other type gets a blank asset.
            return Placeholder(key, systemTypeInstance);
        }

        // A blank asset of the type asked for, the same one for each path; art the build does not have.
        // Asked for as Object or Texture, it is a Texture2D, as imported art is (no asset is a bare Texture).
        static Object Placeholder(string key, Type type)
        {
            if (type == typeof(TextAsset))
            {
                return null;
            }
            if (type == typeof(Object) || type == typeof(Texture))
            {
                type = typeof(Object).Assembly.GetType("UnityEngine.Texture2D") ?? typeof(Object);
            }
            string cacheKey = type.FullName + ":" + key;
            Object cached;
            if (loaded.TryGetValue(cacheKey, out cached) && !cached.isDestroyed)
            {
                return cached;
            }
            string name = key.Substring(key.LastIndexOf('/') + 1);
            Object made;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = new GameObject(name, false);
                go.AttachTransform(type == typeof(RectTransform) ? new RectTransform() : new Transform());
                go.isPrefab = true;
                go.isAsset = true;
                made = type == typeof(GameObject) ? go : (Object)go.AddComponent(type);
                if (made == null)
                {
                    return null;
                }
            }
            else
            {
                made = Construct(type);
                made.name = name;
            }
            made.isAsset = true;
            loaded[cacheKey] = made;
            return made;
        }

        /// <summary>
        /// Blank assets come from the type's (int, int) constructor with 2 and 2, else a
        /// parameterless one, else the one with fewest parameters fed default values, else an
        /// object whose constructors never ran, which keeps instance id 0; Unity makes no such
        /// objects.
        /// </summary>
        static Object Construct(Type type)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            ConstructorInfo sized = type.GetConstructor(all, null, new[] { typeof(int), typeof(int) }, null);
            if (sized != null)
            {
                return (Object)sized.Invoke(new object[] { 2, 2 });
            }
            ConstructorInfo plain = type.GetConstructor(all, null, Type.EmptyTypes, null);
            if (plain != null && !type.IsAbstract)
            {
                return (Object)plain.Invoke(null);
            }
            ConstructorInfo best = null;
            foreach (ConstructorInfo c in type.GetConstructors(all))
            {
                if (best == null || c.GetParameters().Length < best.GetParameters().Length)
                {
                    best = c;
                }
            }
            if (best != null && !type.IsAbstract)
            {
                ParameterInfo[] ps = best.GetParameters();
                object[] args = new object[ps.Length];
                for (int i = 0; i < ps.Length; ++i)
                {
                    args[i] = ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
                }
                try
                {
                    return (Object)best.Invoke(args);
                }
                catch (TargetInvocationException)
                {
                }
            }
            return (Object)RuntimeHelpers.GetUninitializedObject(type);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            T[] result = new T[all.Length];
            for (int i = 0; i < all.Length; ++i)
            {
                result[i] = (T)all[i];
            }
            return result;
        }

        // Every registered asset and data file at or under the folder, of the type asked for.
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Normalize(path);
            string prefix = dir.Length == 0 ? "" : dir + "/";
            List<Object> result = new List<Object>();
            foreach (string key in registrationOrder)
            {
                if (key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && !registered[key].isDestroyed)
                {
                    Object typed = AsType(registered[key], systemTypeInstance);
                    if (typed != null)
                    {
                        result.Add(typed);
                    }
                }
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                List<string> keys = new List<string>(Files().Keys);
                keys.Sort(StringComparer.OrdinalIgnoreCase);
                foreach (string key in keys)
                {
                    if (key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && !registered.ContainsKey(key))
                    {
                        result.Add(LoadFile(key));
                    }
                }
            }
            return result.ToArray();
        }
    }
}
