using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// Build switches read by the update flow.
	/// </summary>
	public static class Define
	{
		/// <summary>
		/// True: this is a device build that downloads its resources and code (the flows return
		/// at once without it).
		/// </summary>
		public static bool IsAsync
		{
			get
			{
				return true;
			}
		}

		public static bool IsUnityIos
		{
			get
			{
				return Application.platform == RuntimePlatform.IPhonePlayer;
			}
		}
	}
}
