/*
 * Keeps today's accumulated play time and turn count in PlayerPrefs and fires up to three
 * configured Adjust events, each at most once per local day, once both of its thresholds are met.
 * Create starts the clock. calculateDayPlayTime, called once per turn, adds the game time elapsed
 * since the previous call, counts one more turn, and checks each event against the online
 * parameter. Deal2NewDay compares the stored day string with today's yyyyMMdd and zeroes both
 * totals when they differ, so the totals restart on the first call of a new day.
 */
using System;
using UnityEngine;
using XFramework;
using GameEnumUtil;

/// <summary>
/// Adjust 打点：统计当天游戏时长与回合数，达到在线参数中的门槛时上报一次事件
/// 在线参数 in_app_adjust_opts：{event_ids=id1,id2,id3}{event1_opts=秒数,回合数}…{event3_opts=…}
/// </summary>
public class AdjustSdk : XSingleton<AdjustSdk>
{
    #region 变量
    /// <summary>
    /// 上次累计时长的时间点
    /// </summary>
    private float _lastTime;
    #endregion

    private AdjustSdk() { }

    /// <summary>
    /// 进入游戏场景时调用：开始计时
    /// </summary>
    public override void Create()
    {
        Deal2NewDay();
        _lastTime = Time.time;
    }

    /// <summary>
    /// 换天则清零当天统计
    /// </summary>
    private void Deal2NewDay()
    {
        if (PlayerPrefs.GetString(PlayerPrefsKey.AdjustDay.ToString(), string.Empty) != today)
        {
            PlayerPrefs.SetString(PlayerPrefsKey.AdjustDay.ToString(), today);
            PlayerPrefs.SetFloat(PlayerPrefsKey.AdjustPlayTime.ToString(), 0f);
            PlayerPrefs.SetInt(PlayerPrefsKey.AdjustPlayTurns.ToString(), 0);
        }
    }

    /// <summary>
    /// 每回合调用：累计当天时长与回合，并检查各事件门槛
    /// </summary>
    public void calculateDayPlayTime()
    {
        Deal2NewDay();
        // Adds game time since the last call to the stored total, e.g. stored 100 s, last mark at
        // 50, now 80 gives 130 s; the mark then moves to now.
        float playTime = PlayerPrefs.GetFloat(PlayerPrefsKey.AdjustPlayTime.ToString(), 0f) + Time.time - _lastTime;
        _lastTime = Time.time;
        int turns = PlayerPrefs.GetInt(PlayerPrefsKey.AdjustPlayTurns.ToString(), 0) + 1;
        PlayerPrefs.SetFloat(PlayerPrefsKey.AdjustPlayTime.ToString(), playTime);
        PlayerPrefs.SetInt(PlayerPrefsKey.AdjustPlayTurns.ToString(), turns);

        string config = MagicSDKUtil.MagicGetOnlineParam(MagicSDKUtil.IN_APP_ADJUST_OPTS);
        string[] eventIds = MagicSDKUtil.ParseUMengOnlineConfig(config, MagicSDKUtil.EVENT_IDS).Split(',');
        string[] optsKeys = { MagicSDKUtil.EVENT_1_OPTS, MagicSDKUtil.EVENT_2_OPTS, MagicSDKUtil.EVENT_3_OPTS };
        // Bounded by both arrays, so if event_ids lists only two ids, only the first two opts keys
        // are checked.
        for (int i = 0; i < optsKeys.Length && i < eventIds.Length; i++)
        {
            string[] opts = MagicSDKUtil.ParseUMengOnlineConfig(config, optsKeys[i]).Split(',');
            // The per-event key holds the date the event was last sent, which limits each event to
            // one send per day.
            string sentKey = PlayerPrefsKey.AdjustEventSent.ToString() + i;
            if (opts.Length < 2 || string.IsNullOrEmpty(eventIds[i]) || PlayerPrefs.GetString(sentKey, string.Empty) == today)
            {
                continue;
            }
            // For example opts "300,5" fires once today's total reaches 300 seconds and at least 5
            // turns.
            if (playTime >= float.Parse(opts[0], System.Globalization.CultureInfo.InvariantCulture) && turns >= int.Parse(opts[1]))
            {
                // The sent date is stored before the event is sent.
                PlayerPrefs.SetString(sentKey, today);
                MagicSDKUtil.MagicADjustEvent(eventIds[i]);
            }
        }
    }

    private static string today { get { return DateTime.Now.ToString("yyyyMMdd"); } }
}
