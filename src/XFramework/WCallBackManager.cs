/*
 * Runs callbacks after a delay in scaled game time. AddCallBack stores a countdown and returns a
 * key for RemoveCallBack. DoUpdate, called each frame by WEntry, subtracts Time.deltaTime and
 * fires each entry once when its time reaches zero or below.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 延时回调管理器（游戏时间）
/// </summary>
public class WCallBackManager : WManager
{
    private class CallBackInfo
    {
        public uint key;
        public float time;
        public Action<object[]> callBack;
        public object[] args;
    }

    private uint _keyCounter;
    private List<CallBackInfo> _callBackList = new List<CallBackInfo>();

    /// <summary>
    /// 添加延时回调，返回非 0 的 key
    /// </summary>
    public uint AddCallBack(float seconds, Action<object[]> callBack, params object[] args)
    {
        CallBackInfo info = new CallBackInfo();
        // Pre-increment makes the first key 1, so 0 is never handed out.
        info.key = ++_keyCounter;
        info.time = seconds;
        info.callBack = callBack;
        info.args = args;
        _callBackList.Add(info);
        return info.key;
    }

    public void RemoveCallBack(uint key)
    {
        _callBackList.RemoveAll(info => info.key == key);
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        // Loops over a snapshot because callbacks may add or remove entries, and the Contains
        // check skips entries removed earlier in this pass.
        CallBackInfo[] infos = _callBackList.ToArray();
        for (int i = 0; i < infos.Length; i++)
        {
            if (!_callBackList.Contains(infos[i]))
            {
                continue;
            }
            infos[i].time -= Time.deltaTime;
            if (infos[i].time <= 0)
            {
                // Removed before the callback runs, so it fires only once even if the callback
                // adds new entries.
                _callBackList.Remove(infos[i]);
                infos[i].callBack(infos[i].args);
            }
        }
    }
}
