namespace common
{
    /// <summary>
    /// Can be brought back after Dispose, registering again what Dispose let go.
    /// </summary>
    public interface IUndisposable : System.IDisposable
    {
        void Undispose();
    }
}
