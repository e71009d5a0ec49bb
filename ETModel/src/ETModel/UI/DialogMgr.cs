using System;
using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// Shows the confirm dialog. There is one "Panel_Confirm": it is created through the scene's
	/// UIComponent on first use and reused after that, so a new dialog replaces the one on screen.
	/// </summary>
	public static class DialogMgr
	{
		private const string ConfirmPanelType = "Panel_Confirm";

		/// <summary>
		/// Right is the confirming button, left the other one. Empty button texts fall back to the
		/// configured "btn_confirm" / "btn_cancle". With closeViewBeforeHandler false, a right click
		/// runs rightAction and leaves the dialog open. Returns null when the panel can't be made.
		/// </summary>
		public static UIConfirmComponent ShowConfirmViewTwoBtn(string content, Action rightAction, Action leftAction, string title = "", string leftBtnDes = "", string rightBtnDes = "", bool canResponseKey = true, bool closeViewBeforeHandler = true, TextAnchor anchor = TextAnchor.MiddleCenter)
		{
			return ShowConfirmView(content, UIConfirmComponent.ViewType.TwoBtn, Button(leftBtnDes, leftAction, true), Button(rightBtnDes, rightAction, closeViewBeforeHandler), title, canResponseKey, anchor);
		}

		/// <summary>
		/// A single button labelled "btn_confirm" that closes the dialog, then runs action.
		/// </summary>
		public static UIConfirmComponent ShowConfirmViewOneBtn(string content, Action action)
		{
			return ShowConfirmView(content, UIConfirmComponent.ViewType.OneBtn, Button(null, null, true), Button(null, action, true), "", true, TextAnchor.MiddleCenter);
		}

		/// <summary>
		/// One button for a failed download. The text is the String config entry
		/// "http_error_{(int)info.Result}", given "{ErrCode}_{StatusCode}" as {0}; e.g. a WebNotFound
		/// (7) result with ErrCode 3 and status 404 shows http_error_7 formatted with "3_404".
		/// closeViewBeforeHandler false keeps the dialog open while action runs.
		/// </summary>
		public static UIConfirmComponent ShowHttpError(HttpDownloadResultInfo info, bool closeViewBeforeHandler, Action action, string btnDes = "")
		{
			string code = info.ErrCode + "_" + info.StatusCode;
			string content = HelperConfig.Get("http_error_" + (int)info.Result, code);
			Log.Info($"DialogMgr|ShowHttpError|{info}");

			return ShowConfirmView(content, UIConfirmComponent.ViewType.OneBtn, Button(null, null, true), Button(btnDes, action, closeViewBeforeHandler), "", true, TextAnchor.MiddleCenter);
		}

		/// <summary>
		/// Hides the dialog without running either handler. Nothing happens if it was never shown.
		/// </summary>
		public static void HideConfirmPanel()
		{
			UIComponent uiComponent = Game.Scene.GetComponent<UIComponent>();
			UI ui = uiComponent?.Get(ConfirmPanelType);
			if (ui == null || ui.GameObject == null)
			{
				return;
			}

			ui.GetComponent<UIConfirmComponent>()?.OnActive(false);
			ui.GameObject.SetActive(false);
		}

		/// <summary>
		/// A button as Init leaves it, with its text, handler and whether the dialog closes before
		/// the handler runs.
		/// </summary>
		private static UIConfirmComponent.FelxibleButtonInfo Button(string btnDes, Action handler, bool closeViewBeforeHandler)
		{
			UIConfirmComponent.FelxibleButtonInfo button = new UIConfirmComponent.FelxibleButtonInfo();
			button.Init();
			button.BtnDes = btnDes;
			button.Handler = handler;
			button.CloseViewBeforeHandler = closeViewBeforeHandler;
			return button;
		}

		/// <summary>
		/// Activates the panel on top of the others, then OnActive(true) (which clears the last
		/// showing's handlers) and SetView, in that order.
		/// </summary>
		private static UIConfirmComponent ShowConfirmView(string content, UIConfirmComponent.ViewType viewType, UIConfirmComponent.FelxibleButtonInfo leftBtn, UIConfirmComponent.FelxibleButtonInfo rightBtn, string title, bool canResponseKey, TextAnchor anchor)
		{
			UIComponent uiComponent = Game.Scene.GetComponent<UIComponent>();
			UI ui = uiComponent.Get(ConfirmPanelType);
			// The panel goes with the panel root when its scene is unloaded; a new one is made then.
			if (ui == null || ui.GameObject == null)
			{
				ui = uiComponent.Create(ConfirmPanelType);
			}
			if (ui == null)
			{
				Log.Error($"DialogMgr|{ConfirmPanelType} could not be created, content: {content}");
				return null;
			}

			ui.GameObject.SetActive(true);
			ui.GameObject.transform.SetAsLastSibling();

			UIConfirmComponent confirm = ui.GetComponent<UIConfirmComponent>();
			confirm.OnActive(true);
			confirm.SetView(content, viewType, leftBtn, rightBtn, title, canResponseKey, anchor);
			return confirm;
		}
	}
}
