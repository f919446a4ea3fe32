namespace shared.objectWith
{
	/// <summary>
	/// Something that exposes a float value.
	/// </summary>
	public interface IFloat
	{
	}
}
