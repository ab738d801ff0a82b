/*
 * Stores an end time in scaled Time.time when created, and IsExpired is true from that moment on.
 */
using UnityEngine;

/// <summary>
/// 计时器（游戏时间）
/// </summary>
public class WTimer
{
    private float _endTime;

    public WTimer(float seconds)
    {
        _endTime = Time.time + seconds;
    }

    public bool IsExpired()
    {
        return Time.time >= _endTime;
    }
}
