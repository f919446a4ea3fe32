// Stand-in for Unity's UnityEngine.Collider2D: only the type the 2D trigger messages name; there is no 2D physics here.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
    }
}
