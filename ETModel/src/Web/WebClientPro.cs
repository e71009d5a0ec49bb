/*
 * Gives WebClient requests a timeout: each request the base class builds gets the constructor's
 * millisecond value, and HTTP requests also get it for their stream reads and writes.
 */
using System;
using System.Net;

namespace Web
{
	/// <summary>
	/// A WebClient whose requests give up after a timeout.
	/// </summary>
	public class WebClientPro : WebClient
	{
		private readonly int m_TimeoutMs;

		public WebClientPro(int timeoutMs)
		{
			m_TimeoutMs = timeoutMs;
		}

		protected override WebRequest GetWebRequest(Uri address)
		{
			WebRequest request = base.GetWebRequest(address);
			if (request != null)
			{
				request.Timeout = m_TimeoutMs;
				HttpWebRequest http = request as HttpWebRequest;
				if (http != null)
				{
					http.ReadWriteTimeout = m_TimeoutMs;
				}
			}
			return request;
		}
	}
}
