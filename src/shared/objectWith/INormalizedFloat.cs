namespace shared.objectWith
{
	/// <summary>
	/// Something that exposes a value on 0..1.
	/// </summary>
	public interface INormalizedFloat
	{
		float NormalizedValue { get; }
	}
}
