// Stand-in for Unity's UnityEngine.Font: a font asset known by name; has no glyphs.
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
