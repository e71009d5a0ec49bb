using UnityEngine;
using UnityEngine.UI;

namespace ETModel
{
	/// <summary>
	/// Extension methods for UGUI components.
	/// </summary>
	public static class UIExtention
	{
		/// <summary>
		/// Moves the slider toward progress (a percentage, 0..100) by Lerp with
		/// Time.deltaTime * smooth, so a large smooth reaches it at once. text then shows format
		/// with the slider's percentage (rounded up) as {0}; an empty format clears it.
		/// </summary>
		public static void SmoothValue(this Slider slider, float progress, float smooth, Text text, string format)
		{
			float target = Mathf.Clamp01(progress / 100f);
			slider.value = Mathf.Lerp(slider.value, target, Time.deltaTime * smooth);

			if (text != null)
			{
				text.text = string.IsNullOrEmpty(format) ? "" : string.Format(format, Mathf.CeilToInt(slider.value * 100));
			}
		}

		public static void SetText(this Text text, string content)
		{
			text.text = content;
		}

		/// <summary>
		/// Gives the rect this size whatever its anchors, by changing sizeDelta by the difference.
		/// </summary>
		public static void SetSize(this RectTransform trans, Vector2 size)
		{
			Rect rect = trans.rect;
			trans.sizeDelta = trans.sizeDelta + (size - new Vector2(rect.width, rect.height));
		}
	}
}
