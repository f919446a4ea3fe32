// Stand-in for Unity's UnityEngine.SceneManagement.Scene: a loaded scene's path, name and build index.
using System.IO;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly int handleValue;
        readonly string pathValue;

        internal Scene(int handle, string path)
        {
            handleValue = handle;
            pathValue = path;
        }

        internal int handle
        {
            get { return handleValue; }
        }

        public string path
        {
            get { return pathValue ?? ""; }
        }

        public string name
        {
            get { return Path.GetFileNameWithoutExtension(path); }
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.handleValue == b.handleValue;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.handleValue != b.handleValue;
        }

        public override bool Equals(object other)
        {
            return other is Scene && ((Scene)other).handleValue == handleValue;
        }

        public override int GetHashCode()
        {
            return handleValue;
        }
    }
}
