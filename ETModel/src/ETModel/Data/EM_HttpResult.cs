namespace ETModel
{
	/// <summary>
	/// Outcome of a web call held by WebResult.
	/// </summary>
	public enum EM_HttpResult
	{
		Success,
	}
}
