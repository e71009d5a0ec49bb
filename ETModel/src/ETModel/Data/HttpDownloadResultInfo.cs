namespace ETModel
{
	/// <summary>
	/// A failed (or finished) download as reported to the "HttpDownloadResult" and "HttpError" events.
	/// </summary>
	public class HttpDownloadResultInfo
	{
		/// <summary>The request's outcome.</summary>
		public WebRequestResponse Response;

		/// <summary>The flow's own error number.</summary>
		public long ErrCode;

		/// <summary>The HTTP response code.</summary>
		public long StatusCode;

		public HttpDownloadResult Result;

		/// <summary>Free text describing the failure.</summary>
		public string Info = "";

		public override string ToString()
		{
			return string.Format("Result: {0}, ErrCode: {1}, StatusCode: {2}, Info: {3}, Response: {4}",
				Result, ErrCode, StatusCode, Info, Response);
		}
	}
}
