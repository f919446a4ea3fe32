namespace shared.move
{
    /// <summary>
    /// A turning component whose turn rate, in degrees per second, can be read and changed.
    /// </summary>
    public interface IHaveAngleDelta
    {
        float AngleDelta { get; set; }
    }
}
