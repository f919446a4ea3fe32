namespace core
{
    /// <summary>
    /// The game's log: warnings and errors go to the engine's console.
    /// </summary>
    public static class Logger
    {
        public static void Warning(string message)
        {
            UnityEngine.Debug.LogWarning(message);
        }

        public static void Error(string message)
        {
            UnityEngine.Debug.LogError(message);
        }
    }
}
