using System.Collections.Generic;
using Eldeto;

namespace ETModel
{
	/// <summary>
	/// TalkingData game analytics: started with the app id from InfoConfig (talkingdata_app_id)
	/// under the channel's name; events go to TalkingDataGA with their parameters.
	/// </summary>
	public class TalkingDataManager : Singleton<TalkingDataManager>
	{
		public void Start()
		{
			string appId = HelperConfig.Load("InfoConfig").GetString("talkingdata_app_id");
			TalkingDataGA.OnStart(appId, ChannelSortUtil.ChannelName);
		}

		/// <summary>
		/// The launch event, with the device and version it ran on.
		/// </summary>
		public void LaunchBuryingPoint()
		{
			Dictionary<string, object> data = CommonData();
			data["device"] = UserInfo.DeviceBrandModel + "_" + UserInfo.DeviceSysVer;
			data["channel"] = ChannelSortUtil.ChannelId;
			TalkingDataGA.OnEvent("launch", data);
		}

		/// <summary>
		/// An event carrying the common parameters: machine number, UUID and shown version.
		/// </summary>
		public void OnCommonCustomEvent(string eventName)
		{
			TalkingDataGA.OnEvent(eventName, CommonData());
		}

		public void OnCustomEvent(string eventName, Dictionary<string, object> data)
		{
			TalkingDataGA.OnEvent(eventName, data);
		}

		/// <summary>
		/// Ends the analytics session.
		/// </summary>
		public void OnDestroy()
		{
			TalkingDataGA.OnEnd();
		}

		private static Dictionary<string, object> CommonData()
		{
			return new Dictionary<string, object>
			{
				{ "mac", UserInfo.MachineNumber },
				{ "uuid", UserInfo.UUID },
				{ "version", VersionManager.Instance.ShowVersion }
			};
		}
	}
}
