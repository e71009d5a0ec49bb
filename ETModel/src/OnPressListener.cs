using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Pointer press handlers for one object, set from Lua: onDown on press, onUp on release, or
/// onCancle instead when the press stopped counting as a click (it was dragged), and onClick on
/// a click. Nothing fires while OnListen is false.
/// </summary>
public class OnPressListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
	public bool OnListen = true;

	public Action<GameObject, PointerEventData> onClick;
	public Action<GameObject, PointerEventData> onDown;
	public Action<GameObject, PointerEventData> onUp;
	public Action<GameObject, PointerEventData> onCancle;

	/// <summary>
	/// The object's listener, added when it has none.
	/// </summary>
	public static OnPressListener Get(GameObject go)
	{
		OnPressListener listener = go.GetComponent<OnPressListener>();
		if (listener == null)
		{
			listener = go.AddComponent<OnPressListener>();
		}
		return listener;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (OnListen && onDown != null)
		{
			onDown(gameObject, eventData);
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (!OnListen)
		{
			return;
		}
		Action<GameObject, PointerEventData> handler = eventData.eligibleForClick ? onUp : onCancle;
		if (handler != null)
		{
			handler(gameObject, eventData);
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (OnListen && onClick != null)
		{
			onClick(gameObject, eventData);
		}
	}
}
