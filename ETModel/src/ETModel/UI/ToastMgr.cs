using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ETModel
{
	/// <summary>
	/// Short messages over the panels: a "Toast" text object under the panel root that goes away by
	/// itself.
	/// </summary>
	public static class ToastMgr
	{
		/// <summary>
		/// The toast appears after delay seconds and is destroyed seconds later; e.g. (text, 0.2f, 2)
		/// shows from 0.2 s to 2.2 s. Without a panel root nothing is shown.
		/// </summary>
		public static void Show(string content, float delay, int seconds)
		{
			RectTransform root = UIViewManager.Instance.GetPanelRoot();
			if (root == null)
			{
				Log.Error($"ToastMgr|no panel root for: {content}");
				return;
			}

			GameObject toast = new GameObject("Toast");
			Text text = toast.AddComponent<Text>();
			text.alignment = TextAnchor.MiddleCenter;
			text.text = content;
			toast.transform.SetParent(root, false);
			toast.transform.SetAsLastSibling();
			toast.SetActive(delay <= 0);

			new TaskRunner().Run(Showing(toast, delay, seconds), null);
		}

		private static IEnumerator Showing(GameObject toast, float delay, int seconds)
		{
			if (delay > 0)
			{
				yield return new WaitForSeconds(delay);
				// The panel root (and the toast with it) may have gone with its scene.
				if (toast == null)
				{
					yield break;
				}
				toast.SetActive(true);
			}

			yield return new WaitForSeconds(seconds);
			if (toast != null)
			{
				UnityEngine.Object.Destroy(toast);
			}
		}
	}
}
