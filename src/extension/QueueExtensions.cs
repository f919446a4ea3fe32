namespace System.Collections.Generic
{
    public static class QueueExtensions
    {
        /// <summary>
        /// Enqueues the entries in their order, behind what the queue already holds.
        /// </summary>
        public static void EnqueueAll<T>(this Queue<T> queue, IEnumerable<T> entries)
        {
            foreach (T entry in entries)
            {
                queue.Enqueue(entry);
            }
        }
    }
}
