// Stand-in for Unity Standard Assets' UnityStandardAssets.ImageEffects.BlurOptimized: keeps its blur size; blurs nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
        public float blurSize;
    }
}
