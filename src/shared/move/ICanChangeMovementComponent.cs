namespace shared.move
{
    /// <summary>
    /// An object whose movement components can be swapped for others, e.g. on touching a
    /// ChangeMovementOnCollision.
    /// </summary>
    public interface ICanChangeMovementComponent
    {
        /// <summary>
        /// Takes the given components' place for the current ones; the given ones are templates
        /// and may be destroyed afterwards.
        /// </summary>
        void ReplaceMovementComponents(MovementComponentBase[] newMovementComponents);
    }
}
