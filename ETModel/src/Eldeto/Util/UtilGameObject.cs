using UnityEngine;

namespace Eldeto.Util
{
	/// <summary>
	/// GameObject helpers.
	/// </summary>
	public static class UtilGameObject
	{
		/// <summary>
		/// Sets go active or inactive only when that changes its state, so OnEnable/OnDisable do
		/// not run again for nothing; a null or destroyed go is ignored.
		/// </summary>
		public static void SetActiveself(GameObject go, bool active)
		{
			if (go == null || go.activeSelf == active)
			{
				return;
			}
			go.SetActive(active);
		}
	}
}
