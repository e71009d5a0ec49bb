namespace ETModel
{
	/// <summary>
	/// Account system the player logs in with.
	/// </summary>
	public enum EM_LoginChannel
	{
		Official,
		Xiaomi,
		Huawei,
		Oppo,
		Vivo,
	}
}
