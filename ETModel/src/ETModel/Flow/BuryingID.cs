namespace ETModel
{
	/// <summary>
	/// Ids of the burying points the client records: the module, the view, the event and the
	/// button. CommonManager.EventBuryingPoint and ButtonBuryingClickAccount send their numbers
	/// and names to the collector.
	/// </summary>
	public static class BuryingID
	{
		public enum EM_ModuleId
		{
			TIP = 1,
			HOTFIX = 2,
		}

		public enum EM_ViewId
		{
			NONE = 0,
			TIP = 1,
			CONFIRMVIEW = 2,
		}

		public enum EM_EventId
		{
			HOTFIX_DOWNLOAD_APK_FAIL = 2001,
		}

		public enum EM_ButtonId
		{
			CONFIRMVIEW_click_left = 1001,
			CONFIRMVIEW_click_right = 1002,
			TIP_retry_update_apk_because_no_net_click_ok = 2001,
		}
	}
}
