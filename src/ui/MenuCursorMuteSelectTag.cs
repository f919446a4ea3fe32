using shared;
using UnityEngine;

namespace ui {

    /// <summary>
    /// A tag that can be applied to a SelectableBase with a MenuCursor - if it has this, it won't
    /// play the default "select" SFX. Probably applicable in cases where the visual delineation
    /// of types of selectable provides enough context to the player that an audible indicator is
    /// unnecessary (ie a "press this button" element).
    /// </summary>
    public class MenuCursorMuteSelectTag : MonoBehaviour {

    }
}
