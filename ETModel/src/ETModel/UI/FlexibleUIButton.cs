using UnityEngine;
using UnityEngine.UI;

namespace ETModel
{
	/// <summary>
	/// A dialog button whose label is set by code: the given text, or the configured default text
	/// of its button type.
	/// </summary>
	public class FlexibleUIButton : MonoBehaviour
	{
		public enum ButtonType
		{
			Confirm = 0,
		}

		/// <summary>
		/// The label; the first Text below the button when not set.
		/// </summary>
		public Text Label;

		/// <summary>
		/// An empty des shows the type's String config text (Confirm: "btn_confirm").
		/// </summary>
		public void SetButtonType(ButtonType type, string des)
		{
			if (Label == null)
			{
				Label = GetComponentInChildren<Text>(true);
			}
			if (Label == null)
			{
				Log.Error($"FlexibleUIButton|{name} has no label");
				return;
			}

			Label.text = string.IsNullOrEmpty(des) ? DefaultDes(type) : des;
		}

		private static string DefaultDes(ButtonType type)
		{
			switch (type)
			{
				case ButtonType.Confirm:
				default:
					return HelperConfig.Get("btn_confirm");
			}
		}
	}
}
