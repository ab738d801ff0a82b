/*
 * Re-raises Unity's 2D collision enter and exit messages on this GameObject as C# events, so other
 * objects can subscribe without writing their own MonoBehaviour.
 */
using System;
using UnityEngine;

/// <summary>
/// 把碰撞消息转成事件
/// </summary>
public class Collision2DDivertor : MonoBehaviour
{
    public event Action<Collision2D> onCollisionEnter2D;
    public event Action<Collision2D> onCollisionExit2D;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (onCollisionEnter2D != null)
        {
            onCollisionEnter2D(collision);
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (onCollisionExit2D != null)
        {
            onCollisionExit2D(collision);
        }
    }
}
