using UnityEngine;

namespace shared.move
{
    // A tag to identify all Movables, whether that is a physics object or a character or whatever
    public class MovableTag : MonoBehaviour
    {
    }
}
