namespace shared.move
{
    /// <summary>
    /// Something an Interactor in contact can press or hold a button at.
    /// </summary>
    public interface IInteractable
    {
        void InteractHit(Interactor interactor);

        /// <summary>
        /// isStartingHold is true when the hold begins and false when it ends.
        /// </summary>
        void InteractHold(Interactor interactor, bool isStartingHold);
    }
}
