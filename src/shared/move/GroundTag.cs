using UnityEngine;

namespace shared.move
{
    // A tag to identify things belonging to the ground, mostly used for 'stuck' situations
    public class GroundTag : MonoBehaviour
    {

	}
}
