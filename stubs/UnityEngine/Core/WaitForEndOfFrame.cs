// Stand-in for Unity's UnityEngine.WaitForEndOfFrame: resumes a coroutine after LateUpdate.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
