namespace shared.initialize
{
    /// <summary>
    /// A component that sets itself up when its owner calls Initialize, rather than on Start.
    /// </summary>
    public interface IInitializeMyself
    {
        void Initialize();
    }
}
