using Eldeto;
using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// Finds where UI panels go: the scene's "Canvas/UGUIPanels/Panels".
	/// </summary>
	public class UIViewManager : Singleton<UIViewManager>
	{
		private const string PanelRootPath = "Canvas/UGUIPanels/Panels";

		private RectTransform mPanelRoot;

		/// <summary>
		/// Looked up again once the cached root is destroyed (a new scene). Null, with an error
		/// logged, while the scene has no active panel root.
		/// </summary>
		public RectTransform GetPanelRoot()
		{
			if (mPanelRoot == null)
			{
				GameObject root = GameObject.Find(PanelRootPath);
				if (root == null)
				{
					Log.Error($"UIViewManager|panel root not found: {PanelRootPath}");
					return null;
				}
				mPanelRoot = root.GetComponent<RectTransform>();
			}
			return mPanelRoot;
		}
	}
}
