/*
 * Empty subclass of Movement2D that adds nothing to the base.
 */
using shared.move;

namespace minigame.BelowTheBelt
{
    public class BelowTheBeltAltMovement2D : Movement2D { }
}
