using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// Scene object Init creates at start to dispatch network messages; no session feeds it yet.
	/// </summary>
	public class NetMsgDispatcher : MonoBehaviour
	{
	}
}
