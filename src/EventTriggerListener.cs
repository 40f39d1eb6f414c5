/*
 * Lets code attach pointer callbacks to a GameObject. AddListenerCSharp adds or reuses one
 * listener component per object and stores the callback for the chosen type. Unity's event system
 * then calls the matching handler, which passes its own GameObject and the event data on.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public enum EventTriggerListenerType { PointerClick, PointerDown, PointerUp }

public class EventTriggerListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler {

	// One callback per event type: adding another for the same type replaces it.
	private Action<GameObject, BaseEventData> onClick;
	private Action<GameObject, BaseEventData> onDown;
	private Action<GameObject, BaseEventData> onUp;

	public static void AddListenerCSharp (EventTriggerListenerType type, Action<GameObject, BaseEventData> callback, GameObject obj)
	{
		EventTriggerListener listener = obj.GetComponent<EventTriggerListener> ();
		// Reusing the existing component lets callbacks of different types coexist on one object.
		if (listener == null) {
			listener = obj.AddComponent<EventTriggerListener> ();
		}
		switch (type) {
		case EventTriggerListenerType.PointerClick:
			// A null callback clears this type, since the handlers skip null.
			listener.onClick = callback;
			break;
		case EventTriggerListenerType.PointerDown:
			listener.onDown = callback;
			break;
		case EventTriggerListenerType.PointerUp:
			listener.onUp = callback;
			break;
		}
	}

	public void OnPointerClick (PointerEventData eventData)
	{
		if (onClick != null) {
			onClick (gameObject, eventData);
		}
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		if (onDown != null) {
			onDown (gameObject, eventData);
		}
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		if (onUp != null) {
			onUp (gameObject, eventData);
		}
	}
}
