using System.Collections.Generic;
using System.Linq;
using core;
using UnityEngine;

namespace shared
{
    /// <summary>
    /// Efficiently loads Resources and returns them when needed
    /// </summary>
    /// <remarks>
    /// Cached resources can be consumed until the game's static Resources are unloaded somewhere else,
    /// which might throw an error.
    /// </remarks>
    public static class ResourceLoader
    {
        /// <summary>
        /// Resource path of the fallback texture returned by GetDefaultTexture2D.
        /// </summary>
        public const string nothingTexture_c = "Shared/UI/nothing";

        public static Texture2D GetDefaultTexture2D()
        {
            return Get<Texture2D>(nothingTexture_c, true);
        }

        /// <summary>
        /// Destroys every cached asset, not just the references, so any object still using one
        /// loses it.
        /// </summary>
        public static void ClearCache()
        {
            foreach (KeyValuePair<string, UnityEngine.Object> pair in cachedResourcesByPath)
            {
                MonoBehaviour.Destroy(pair.Value);
            }
            cachedResourcesByPath.Clear();
            fullyLoadedDirs.Clear();
        }

        /// <summary>
        /// Try to load a disposable asset for the user
        /// </summary>
        /// <typeparam name="T">Type of asset to load</typeparam>
        /// <param name="resourcePath">path to load the asset from</param>
        /// <param name="shouldCache">If true, assets are cached and  if unchecked, assets are loaded new every time</param>
        /// <returns>Loaded asset</returns>
        /// <exception cref="System.ArgumentException">Raised if an invalid path is given</exception>
        /// <remarks>Without shouldCache the cache is used: the code reads assets it put there by hand
        /// (InsertManually, such as the INPUTCONFIG_ icons) in this form.</remarks>
        public static T Get<T>(string resourcePath, bool shouldCache = true) where T : UnityEngine.Object
        {
            UnityEngine.Object foundResource;

            // A cache hit is used only when caching is requested; an uncached request always loads
            // fresh.
            if (shouldCache && cachedResourcesByPath.TryGetValue(resourcePath, out foundResource))
            {
                return TryCast<T>(foundResource);
            }

            foundResource = Resources.Load(resourcePath, typeof(T));

            if (foundResource == null)
            {
                throw new System.ArgumentException("Invalid resource path given to ResourceLoader.",
                                                   resourcePath);
            }

            if (shouldCache)
            {
                cachedResourcesByPath.Add(resourcePath, foundResource);
            }
            else
            {
                // An uncached load also drops any cached entry under that path, so the next cached
                // request reloads it, and a folder that held it is no longer cached whole.
                if (cachedResourcesByPath.Remove(resourcePath))
                {
                    fullyLoadedDirs.Clear();
                }
            }

            return TryCast<T>(foundResource);
        }

        /// <summary>
        /// Any exception, including a bad cast or a missing path, turns into false with output set
        /// to null.
        /// </summary>
        public static bool TryGet<T>(string resourcePath, bool shouldCache, out T output) where T : UnityEngine.Object
        {
            try
            {
                output = Get<T>(resourcePath, shouldCache);
                return true;
            }
            catch
            {
                output = null;
                return false;
            }
        }

        /// <summary>
        /// Backslashes are normalized so keys match the forward-slash paths built below.
        /// </summary>
        public static List<T> GetAll<T>(string resourceDirPath, string pattern = null) where T : UnityEngine.Object
        {
            resourceDirPath = resourceDirPath.Replace("\\", "/");

            // Substring match: any cached key containing the path counts, including other folders
            // whose names contain it.
            IEnumerable<string> matchingKeys = cachedResourcesByPath.Keys.Where(key => key.Contains(resourceDirPath));
            // If the folder was already loaded whole for this type, only cached entries are
            // returned and Resources is not queried.
            string dirTypeKey = string.Format("{0}:{1}", resourceDirPath, typeof(T).FullName);
            if (matchingKeys.Count() > 0 && fullyLoadedDirs.Contains(dirTypeKey))
            {
                List<T> toReturn = new List<T>();
                foreach (string key in matchingKeys)
                {
                    // The pattern filters on the key, as it does for a fresh LoadAll.
                    if (pattern != null && !key.Contains(pattern))
                        continue;

                    if (cachedResourcesByPath[key] is T)
                        toReturn.Add(cachedResourcesByPath[key] as T);
                    else
                    {
                        //there exists an object that matches the pattern but is not type T
                        //but keys might include resources other than what we're looking for.
                        //keep looking
                    }
                }
                return toReturn;
            }
            else
            {
                T[] resources = Resources.LoadAll<T>(resourceDirPath);
                for (int i = 0; i < resources.Length; ++i)
                {
                    // Keys follow "dir/name", e.g. "Shared/UI" plus "nothing" gives
                    // "Shared/UI/nothing". Duplicate names keep the first asset.
                    string key = string.Format("{0}/{1}", resourceDirPath, resources[i].name);
                    if (!cachedResourcesByPath.ContainsKey(key)) cachedResourcesByPath.Add(key, resources[i]);
                }
                fullyLoadedDirs.Add(dirTypeKey);

                return resources.Where(r => pattern == null || string.Format("{0}/{1}", resourceDirPath, r.name).Contains(pattern)).ToList();
            }
        }

        static T TryCast<T>(UnityEngine.Object resource) where T : UnityEngine.Object
        {
            try
            {
                // Logs the asset name and type before rethrowing, so the caller still sees the
                // cast failure.
                return (T)resource;
            }
            catch (System.InvalidCastException)
            {
                core.Logger.Error(string.Format("ResourceLoader could not cast \"{0}\" to type {1}.", resource.name, typeof(T)));
                throw;
            }
        }

        public static GameObject Instantiate(string prefabPath, bool shouldCache = false, IDoOnGameObject doOnSpawnedObject = null)
        {
            GameObject spawnedObject = MonoBehaviour.Instantiate(Get<GameObject>(prefabPath, shouldCache));

            if (doOnSpawnedObject != null)
            {
                doOnSpawnedObject.DoOnGameObject(spawnedObject);
            }

            return spawnedObject;
        }

        public static GameObject Instantiate(string prefabPath, bool shouldCache, UnityEngine.Transform parent,
                                             bool shouldPreserveWorldPosition = false, IDoOnGameObject doOnSpawnedObject = null)
        {
            GameObject clone = Instantiate(prefabPath, shouldCache, doOnSpawnedObject);
            clone.transform.SetParent(parent, shouldPreserveWorldPosition);
            return clone;
        }

        public static GameObject Instantiate(string prefabPath, bool shouldCache, UnityEngine.Transform parent,
                                             Vector3? position, Quaternion? rotation = null,
                                             IDoOnGameObject doOnSpawnedObject = null)
        {
            // With a parent, the position and rotation below are local to it; without one, local
            // equals world.
            GameObject clone = parent != null
                ? Instantiate(prefabPath, shouldCache, parent, false, doOnSpawnedObject)
                : Instantiate(prefabPath, shouldCache, doOnSpawnedObject);
            if (position != null)
            {
                clone.transform.localPosition = position.Value;
            }
            if (rotation != null)
            {
                clone.transform.localRotation = rotation.Value;
            }

            return clone;
        }

        public static GameObject Clone(GameObject baseObject, UnityEngine.Transform parent,
                                       bool shouldPreserveWorldPosition = false, IDoOnGameObject doOnSpawnedObject = null)
        {
            GameObject clone = MonoBehaviour.Instantiate(baseObject);
            clone.transform.SetParent(parent, shouldPreserveWorldPosition);

            if (doOnSpawnedObject != null)
            {
                doOnSpawnedObject.DoOnGameObject(clone);
            }

            return clone;
        }

        /// <summary>
        /// Replaces any existing entry rather than throwing on a duplicate key.
        /// </summary>
        public static void InsertManually(string key, UnityEngine.Object value)
        {
            if (cachedResourcesByPath.ContainsKey(key))
            {
                cachedResourcesByPath.Remove(key);
            }
            cachedResourcesByPath.Add(key, value);
        }

        static Dictionary<string, UnityEngine.Object> cachedResourcesByPath = new Dictionary<string, UnityEngine.Object>();

        static HashSet<string> fullyLoadedDirs = new HashSet<string>();
    }
}
