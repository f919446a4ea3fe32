// Stand-in for Unity's UnityEngine.UI.Outline: a mesh effect; changes nothing here.
namespace UnityEngine.UI
{
    public class Outline : Shadow
    {
    }
}
