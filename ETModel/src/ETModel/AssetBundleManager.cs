using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// Boot's asset bundle holder, added beside LuaManager; nothing loads through it yet.
	/// </summary>
	public class AssetBundleManager : MonoBehaviour
	{
	}
}
