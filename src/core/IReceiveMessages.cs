namespace core
{
    /// <summary>
    /// Registered with the game's Messenger to be given every message sent through it.
    /// </summary>
    public interface IReceiveMessages
    {
        void GiveMessage(string message);
    }
}
