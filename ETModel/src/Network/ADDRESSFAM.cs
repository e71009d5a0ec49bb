namespace Network
{
	/// <summary>
	/// Address family asked of IPManager.GetIP.
	/// </summary>
	public enum ADDRESSFAM
	{
		IPv4,
		IPv6,
	}
}
