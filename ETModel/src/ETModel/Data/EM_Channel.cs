namespace ETModel
{
	/// <summary>
	/// Distribution channel of the app package; the name is the channel folder in download paths.
	/// </summary>
	public enum EM_Channel
	{
		official = 1,
		xiaomi = 2,
		huawei = 3,
		oppo = 4,
		vivo = 5,
	}
}
