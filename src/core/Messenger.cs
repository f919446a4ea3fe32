using System.Collections.Generic;

namespace core
{
    /// <summary>
    /// Hands each message sent through it to every registered receiver, in the order they registered.
    /// </summary>
    public class Messenger
    {
        private List<IReceiveMessages> receivers = new List<IReceiveMessages>();

        public void Register(IReceiveMessages receiver)
        {
            if (!receivers.Contains(receiver))
            {
                receivers.Add(receiver);
            }
        }

        public void Unregister(IReceiveMessages receiver)
        {
            receivers.Remove(receiver);
        }

        public void SendMessage(string message)
        {
            // A copy, so a receiver may register or unregister while the message goes round.
            foreach (IReceiveMessages receiver in receivers.ToArray())
            {
                receiver.GiveMessage(message);
            }
        }
    }
}
