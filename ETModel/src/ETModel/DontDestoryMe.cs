using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// Keeps its object (and so its children) alive across scene loads.
	/// </summary>
	public class DontDestoryMe : MonoBehaviour
	{
		private void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}
	}
}
