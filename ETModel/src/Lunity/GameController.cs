using System.Collections.Generic;
using ETModel;
using UnityEngine;

namespace Lunity
{
	/// <summary>
	/// Holds the network messages waiting for Lua to take them. Pausing or resuming the app drops
	/// them (Init.OnApplicationPause), as they are stale by then.
	/// </summary>
	public class GameController : MonoBehaviour
	{
		public static GameController Instance;

		/// <summary>
		/// Messages buffered for Lua, oldest first. Lock it when touching it off the main thread.
		/// </summary>
		public readonly List<MessageItem> MessageList = new List<MessageItem>();

		private void Awake()
		{
			Instance = this;
		}

		public void ClearMessageList()
		{
			lock (MessageList)
			{
				MessageList.Clear();
			}
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}
	}
}
