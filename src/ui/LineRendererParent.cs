/*
 * Declares an empty component with no fields or methods.
 */
using shared;
using shared.initialize;
using UnityEngine;

namespace ui {
    public class LineRendererParent : MonoBehaviour {

    }
}
