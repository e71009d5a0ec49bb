namespace ETModel
{
	/// <summary>
	/// Why a download ended as it did.
	/// </summary>
	public enum HttpDownloadResult
	{
		Success = 0,
		NoNetwork = 1,
		NotStartHttp = 2,
		TimeOut = 3,
		Exception = 4,
		MD5Fail = 5,
		WebException = 6,
		WebNotFound = 7,
		ConnectionTimeOut = 8,
	}
}
