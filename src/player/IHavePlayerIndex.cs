namespace player {
	/// <summary>
	/// Something that belongs to one player.
	/// </summary>
	public interface IHavePlayerIndex {
		int playerIndex { get; }
	}
}
