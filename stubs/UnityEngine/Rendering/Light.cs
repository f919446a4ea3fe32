// Stand-in for Unity's UnityEngine.Light: a Behaviour that lights nothing.
namespace UnityEngine
{
    public class Light : Behaviour
    {
    }
}
