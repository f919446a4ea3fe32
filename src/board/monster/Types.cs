namespace board.monster
{
    /// <summary>
    /// The kinds of place a monster wants to visit. Locations provide some of them; a monster's goals name them by their
    /// string form. Wild is met by any location that provides at least one type.
    /// </summary>
    public enum Types
    {
        Wild,
        Food,
        Nature,
        Culture,
        Shopping
    }
}
