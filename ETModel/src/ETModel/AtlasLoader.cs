using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// Scene object Init creates at start for loading sprite atlases; nothing is loaded through it yet.
	/// </summary>
	public class AtlasLoader : MonoBehaviour
	{
	}
}
