using System;
using System.Collections.Generic;
using System.IO;
using Lunity;
using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// Shared steps of the update flow: the network check, turning a failed request into the
	/// "HttpDownloadResult" event, the HTTP error dialog, the setting file, and burying points.
	/// Lua reaches GetSettingConfig through ETModel_CommonManagerWrap.
	/// </summary>
	[LuaCallCS]
	public static class CommonManager
	{
		/// <summary>
		/// Name of the setting file, both under the download prefix and in the folder it is kept in.
		/// </summary>
		private const string SettingFileName = "Setting.json";

		/// <summary>
		/// True when the device has a network. Without one the failure is reported through
		/// HttpDownloadError under code (Result NoNetwork) and false is returned.
		/// </summary>
		public static bool CheckNetWork(int code)
		{
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				return true;
			}
			HttpDownloadError(new WebRequestResponse(false, 0L, "NoNetwork"), code);
			return false;
		}

		/// <summary>
		/// Reports a failed download step: builds its HttpDownloadResultInfo (Result read from the
		/// response and the network state, ErrCode = the step's extendCode, StatusCode = the HTTP
		/// code) and runs the "HttpDownloadResult" event with it and code.
		/// </summary>
		public static void HttpDownloadError(WebRequestResponse response, int code)
		{
			HttpDownloadResultInfo info = new HttpDownloadResultInfo
			{
				Response = response,
				ErrCode = response.extendCode,
				StatusCode = response.code,
				Result = GetDownloadResult(response),
				Info = DescribeError(response)
			};
			Log.Error($"HttpDownloadError code = {code}, {info}");
			Game.EventSystem.Run("HttpDownloadResult", info, code);
		}

		/// <summary>
		/// Shows the HTTP error dialog (DialogMgr.ShowHttpError); action runs on its button.
		/// </summary>
		public static UIConfirmComponent ShowHttpError(HttpDownloadResultInfo info, bool closeViewBeforeHandler, Action action, string btnDes = "")
		{
			return DialogMgr.ShowHttpError(info, closeViewBeforeHandler, action, btnDes);
		}

		/// <summary>
		/// Fetches the setting file (download prefix + "Setting.json") and keeps it as
		/// "Setting.json" in installDir ("" = AppResPersistentPath). With valueIfExist a file
		/// already kept there is used as it is and nothing is fetched. A failed fetch is logged
		/// and leaves any kept file in place.
		/// </summary>
		public static async void GetSettingConfig(string installDir = "", bool valueIfExist = false)
		{
			string url = "";
			try
			{
				string dir = string.IsNullOrEmpty(installDir) ? PathHelper.AppResPersistentPath : installDir;
				string fullPath = Path.Combine(dir, SettingFileName);
				if (valueIfExist && File.Exists(fullPath))
				{
					Log.Info("GetSettingConfig uses the kept file: " + fullPath);
					return;
				}

				url = VersionManager.Instance.DownloadUrlPrefix + SettingFileName;
				using (UnityWebRequestAsync webRequestAsync = ComponentFactory.Create<UnityWebRequestAsync>())
				{
					WebRequestResponse response = await webRequestAsync.DownloadAsync(url);
					if (!response.success)
					{
						Log.Error("GetSettingConfig (" + url + ") fail: " + response);
						return;
					}
					string text = webRequestAsync.Request.downloadHandler.text;
					Directory.CreateDirectory(dir);
					File.WriteAllText(fullPath, text);
					Log.Info("GetSettingConfig kept " + fullPath);
				}
			}
			catch (Exception e)
			{
				Log.Exp("GetSettingConfig (" + url + ") exp:", e);
			}
		}

		/// <summary>
		/// Records an event burying point through BRDataManager: the event name is the event id in
		/// lower case, its fields the four ids (numbers), des and param as text.
		/// </summary>
		public static void EventBuryingPoint<T>(BuryingID.EM_ModuleId moduleId, BuryingID.EM_ViewId viewId, BuryingID.EM_EventId eventId, BuryingID.EM_ViewId toViewId, string des, T param)
		{
			Dictionary<string, string> data = new Dictionary<string, string>
			{
				{ "moduleId", ((int)moduleId).ToString() },
				{ "viewId", ((int)viewId).ToString() },
				{ "eventId", ((int)eventId).ToString() },
				{ "toViewId", ((int)toViewId).ToString() },
				{ "des", des ?? "" },
				{ "param", param == null ? "" : param.ToString() }
			};
			BRDataManager.Instance.OnCustomEvent(eventId.ToString().ToLower(), data);
		}

		/// <summary>
		/// Records a button click through BRDataManager as a "button_click" event whose fields are
		/// the ids (numbers), the button's name and des.
		/// </summary>
		public static void ButtonBuryingClickAccount(BuryingID.EM_ModuleId moduleId, BuryingID.EM_ViewId viewId, BuryingID.EM_ButtonId buttonId, string des = "")
		{
			Dictionary<string, string> data = new Dictionary<string, string>
			{
				{ "moduleId", ((int)moduleId).ToString() },
				{ "viewId", ((int)viewId).ToString() },
				{ "buttonId", ((int)buttonId).ToString() },
				{ "button", buttonId.ToString() },
				{ "des", des ?? "" }
			};
			BRDataManager.Instance.OnCustomEvent("button_click", data);
		}

		/// <summary>
		/// No network: NoNetwork. A response that succeeded (the step failed after it):
		/// Exception. A time-out in the error text: ConnectionTimeOut when it names the
		/// connection, else TimeOut. HTTP 404: WebNotFound; other HTTP errors and failures to
		/// reach the host (no HTTP code, an error text): WebException. No code and no error
		/// text (the request never ran): NotStartHttp. Anything else: Exception.
		/// </summary>
		private static HttpDownloadResult GetDownloadResult(WebRequestResponse response)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				return HttpDownloadResult.NoNetwork;
			}
			if (response.success)
			{
				return HttpDownloadResult.Exception;
			}

			string error = response.error ?? "";
			string lowerError = error.ToLower();
			if (lowerError.Contains("timeout") || lowerError.Contains("timed out"))
			{
				return lowerError.Contains("connect") ? HttpDownloadResult.ConnectionTimeOut : HttpDownloadResult.TimeOut;
			}
			if (response.code == 404)
			{
				return HttpDownloadResult.WebNotFound;
			}
			if (response.code >= 400 && response.code < 600)
			{
				return HttpDownloadResult.WebException;
			}
			if (response.code == 0 && error.Length > 0)
			{
				return HttpDownloadResult.WebException;
			}
			if (response.code <= 0 && error.Length == 0 && string.IsNullOrEmpty(response.extendError))
			{
				return HttpDownloadResult.NotStartHttp;
			}
			return HttpDownloadResult.Exception;
		}

		/// <summary>
		/// The error text, followed by the step's code and error when it set them.
		/// </summary>
		private static string DescribeError(WebRequestResponse response)
		{
			string des = response.error ?? "";
			if (response.extendCode != 0L)
			{
				des += "|" + response.extendCode;
			}
			if (!string.IsNullOrEmpty(response.extendError))
			{
				des += "|" + response.extendError;
			}
			return des;
		}
	}
}
