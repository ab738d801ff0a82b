/*
 * Re-raises Unity's OnTriggerEnter2D message on this GameObject as a C# event for subscribers
 * elsewhere.
 */
using System;
using UnityEngine;

/// <summary>
/// 把触发消息转成事件
/// </summary>
public class Trigger2DDivertor : MonoBehaviour
{
    public event Action<Collider2D> onTriggerEnter2D;

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (onTriggerEnter2D != null)
        {
            onTriggerEnter2D(collider);
        }
    }
}
