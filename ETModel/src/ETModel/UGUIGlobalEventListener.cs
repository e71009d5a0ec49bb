using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// Scene object Init creates at start to pass 3D events on to UGUI; nothing listens through it yet.
	/// </summary>
	public class UGUIGlobalEventListener : MonoBehaviour
	{
	}
}
