using UnityEngine;

namespace audio
{
    /// <summary>
    /// Empty marker component on the object that a character's voice sounds from; its presence is
    /// what matters.
    /// </summary>
    public class AudioTag : MonoBehaviour
    {
    }
}
