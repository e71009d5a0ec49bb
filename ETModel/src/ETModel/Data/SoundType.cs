namespace ETModel
{
	/// <summary>
	/// Kind of sound an AudioController plays.
	/// </summary>
	public enum SoundType
	{
		Music,
		Effect,
	}
}
