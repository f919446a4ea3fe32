// Stand-in for Unity's UnityEngine.Events.UnityAction delegates (the two-argument one the code uses).
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
