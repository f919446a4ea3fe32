// Stand-in for Unity's UnityEngine.UI.BaseMeshEffect: the base of effects that change a Graphic's mesh.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
    }
}
