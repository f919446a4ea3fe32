// Stand-in for Unity's UnityEngine.TextAsset: the text and bytes of a data file.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset(string text)
        {
            data = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes, string name)
        {
            data = bytes;
            this.name = name;
        }

        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
