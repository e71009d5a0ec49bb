using Eldeto;

namespace ETModel
{
	/// <summary>
	/// TalkingData ad tracking, started with the app id from InfoConfig (talkingdata_ad_app_id)
	/// under the channel's name.
	/// </summary>
	public class TalkingDataAdManager : Singleton<TalkingDataAdManager>
	{
		public void Start()
		{
			string appId = HelperConfig.Load("InfoConfig").GetString("talkingdata_ad_app_id");
			TalkingDataAdTracking.OnStart(appId, ChannelSortUtil.ChannelName);
		}
	}
}
