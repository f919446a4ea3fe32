using shared;
using UnityEngine;

namespace audio
{
    /// <summary>
    /// Plays when its collision proxy reports an object entering the proxy's region, sounding
    /// from where that object is.
    /// </summary>
    public class AudioPlayCollisionInRegion : AudioPlayer, IHaveCollisionProxy
    {
        public void HandleCollisionEnter(GameObject other, string args)
        {
            SetSourcePosition(other.transform.position);
            Play();
        }

        public void HandleCollisionExit(GameObject other, string args)
        {
        }
    }
}
