/*
 * Forwards UI pointer down and up events on a GameObject to the onDown and onUp delegates, passing
 * that GameObject. Get reuses an existing listener or adds one, so repeated calls share one
 * component.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 按下和抬起事件监听
/// </summary>
public class WEventTriggerListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Action<GameObject> onDown;
    public Action<GameObject> onUp;

    public static WEventTriggerListener Get(GameObject go)
    {
        WEventTriggerListener listener = go.GetComponent<WEventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<WEventTriggerListener>();
        }
        return listener;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (onDown != null)
        {
            onDown(gameObject);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null)
        {
            onUp(gameObject);
        }
    }
}
