namespace ETModel
{
	/// <summary>
	/// Sound settings shared by the audio players.
	/// </summary>
	public class AudioManager
	{
		/// <summary>
		/// Volume (0..1) background music is played at.
		/// </summary>
		public float BgMusicVolume = 1f;
	}
}
