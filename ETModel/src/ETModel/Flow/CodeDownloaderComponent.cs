using System;
using System.IO;
using System.Threading.Tasks;

namespace ETModel
{
	/// <summary>
	/// Downloads the code bundle: code/code.json under the download version path names the code
	/// file and its MD5; the file goes into AppResPersistentPath when the local copy differs.
	/// Disposing forgets the fetched info, so a reused component starts afresh.
	/// </summary>
	public class CodeDownloaderComponent : Component
	{
		/// <summary>
		/// The code file as code.json describes it; null until DownloadCodeJsonAsync succeeds.
		/// </summary>
		private FileVersionInfo codeFileInfo;

		/// <summary>
		/// Fetches code/code.json into VersionManager.CodeJson and reads the code file's name, MD5
		/// and size from it. A failed request or an unreadable file gives a failed response with
		/// extendCode 210001 and leaves CodeJson as it was.
		/// </summary>
		public async Task<WebRequestResponse> DownloadCodeJsonAsync()
		{
			string url = PathHelper.Platform_DownloadVersionPathWithSlash + "code/code.json";
			WebRequestResponse result = new WebRequestResponse(true, 0L);
			try
			{
				using (UnityWebRequestAsync webRequestAsync = ComponentFactory.Create<UnityWebRequestAsync>())
				{
					result = await webRequestAsync.DownloadAsync(url);
					if (!result.success)
					{
						result.extendCode = 210001L;
						return result;
					}
					string codeJson = webRequestAsync.Request.downloadHandler.text;
					FileVersionInfo remoteCodeFileInfo = HelperJson.ToObject<FileVersionInfo>(codeJson);
					if (remoteCodeFileInfo == null || string.IsNullOrEmpty(remoteCodeFileInfo.File))
					{
						throw new Exception("code.json names no code file");
					}
					VersionManager.Instance.CodeJson = codeJson;
					Log.Info(codeJson);
					this.codeFileInfo = new FileVersionInfo
					{
						File = remoteCodeFileInfo.File,
						IsZip = false,
						MD5 = remoteCodeFileInfo.MD5,
						Size = remoteCodeFileInfo.Size,
						CanIgnore = false,
						Url = PathHelper.Platform_DownloadVersionPathWithSlash + "code/" + remoteCodeFileInfo.File,
						ToPath = PathHelper.AppResPersistentPath
					};
				}
			}
			catch (Exception ex)
			{
				Log.Exp("CodeConfig download (" + url + ") exp:", ex);
				result.success = false;
				result.extendCode = 210001L;
				result.extendError = ex.Message;
			}
			return result;
		}

		/// <summary>
		/// True when the code file must be downloaded: code.json was not read, or the local file's
		/// MD5 (none when it is missing) differs from code.json's, case aside.
		/// </summary>
		public bool CheckNeedDownloadCode()
		{
			if (this.codeFileInfo == null)
			{
				return true;
			}
			string localMD5 = BundleHelper.GetBundleMD5(this.codeFileInfo.ToPath, this.codeFileInfo.File);
			bool need = !string.Equals(localMD5, this.codeFileInfo.MD5 ?? "", StringComparison.OrdinalIgnoreCase);
			Log.Debug($"CheckNeedDownloadCode:{this.codeFileInfo.File} local = {localMD5}, remote = {this.codeFileInfo.MD5}, need = {need}");
			return need;
		}

		/// <summary>
		/// Downloads the code file into AppResPersistentPath (fetching code.json first when it has
		/// not been read). A failure is reported through CommonManager.HttpDownloadError under
		/// 210006 and returned as a failed response.
		/// </summary>
		public async Task<WebRequestResponse> DownloadAsync()
		{
			WebRequestResponse response = new WebRequestResponse(true, 0L);
			if (this.codeFileInfo == null)
			{
				response = await this.DownloadCodeJsonAsync();
				if (!response.success)
				{
					CommonManager.HttpDownloadError(response, 210006);
					return response;
				}
			}

			try
			{
				using (UnityWebRequestAsync webRequestAsync = ComponentFactory.Create<UnityWebRequestAsync>())
				{
					response = await webRequestAsync.DownloadAsync(this.codeFileInfo.Url);
					if (!response.success)
					{
						response.extendCode = 210006L;
						CommonManager.HttpDownloadError(response, 210006);
						return response;
					}
					byte[] dataArray = webRequestAsync.Request.downloadHandler.data;
					string fullPath = Path.Combine(this.codeFileInfo.ToPath, this.codeFileInfo.File);
					Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
					File.WriteAllBytes(fullPath, dataArray);
					Log.Info("DownloadCode to " + fullPath);
				}
			}
			catch (Exception ex)
			{
				Log.Exp(string.Format("download code exp: {0}", this.codeFileInfo), ex);
				if (response.success)
				{
					response.success = false;
					response.code = 210006L;
					response.error = ex.Message;
				}
				else
				{
					response.extendCode = 210006L;
					response.extendError = ex.Message;
				}
				CommonManager.HttpDownloadError(response, 210006);
			}
			return response;
		}

		public override void Dispose()
		{
			if (this.IsDisposed)
			{
				return;
			}
			this.codeFileInfo = null;
			base.Dispose();
		}
	}
}
