/*
 * Holds shared game data as a singleton. The coin balance lives in PlayerPrefs and raises
 * onUpdateCoinText on every write. The level list is built lazily from the level sheet and sorted
 * by sortIndex. Per-stage counters of consecutive failures are kept, and the current level-data
 * version can be recorded. MyTools adds a logging helper and a comparison against DataRecord's
 * unlocked stage count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XFramework;
using GameEnumUtil;

/// <summary>
/// 全局数据：金币、关卡列表、卡关次数与关卡数据版本
/// </summary>
public class DataSingleton : XSingleton<DataSingleton>
{
    #region 事件
    /// <summary>
    /// 金币数目变化
    /// </summary>
    public event Action<int> onUpdateCoinText;
    #endregion

    #region 变量
    /// <summary>
    /// Filled on the first read of levelInfoDataList and reused afterwards.
    /// </summary>
    private List<LevelInfoRowData> _levelInfoDataList;
    #endregion

    private DataSingleton() { }

    #region 公有参数
    /// <summary>
    /// 金币，改变时通知界面
    /// </summary>
    public int GameCoin
    {
        get { return PlayerPrefs.GetInt(PlayerPrefsKey.CoinsNumber.ToString(), 0); }
        set
        {
            // Saved before the event fires, so handlers that read GameCoin already see the new
            // value.
            PlayerPrefs.SetInt(PlayerPrefsKey.CoinsNumber.ToString(), value);
            if (onUpdateCoinText != null)
            {
                onUpdateCoinText(value);
            }
        }
    }
    /// <summary>
    /// 关卡配置（按 sortIndex 排序）
    /// </summary>
    public List<LevelInfoRowData> levelInfoDataList
    {
        get
        {
            if (_levelInfoDataList == null)
            {
                // The sheet's dictionary values are copied into a list and sorted, because
                // dictionary enumeration order is not defined.
                _levelInfoDataList = new List<LevelInfoRowData>(WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<LevelInfoSheetData>().key2RowDataDict.Values);
                _levelInfoDataList.Sort((a, b) => a.sortIndex.CompareTo(b.sortIndex));
            }
            return _levelInfoDataList;
        }
    }
    /// <summary>
    /// 关卡数据的版本
    /// </summary>
    public string levelRowDataVerson { get { return GameSettings.levelDataVersion; } }
    #endregion

    #region 公有方法
    /// <summary>
    /// 花费金币，不足时不扣除并返回 false
    /// </summary>
    public bool CostCoins(int count)
    {
        // A count equal to the balance is allowed and leaves 0; a larger count changes nothing.
        if (GameCoin < count)
        {
            return false;
        }
        GameCoin -= count;
        return true;
    }
    /// <summary>
    /// 结算界面是否展示推荐图标
    /// </summary>
    public bool IsNeed2ShowIcon()
    {
        return MagicSDKUtil.GetInfo2OverIcon() >= 0;
    }
    /// <summary>
    /// 该关卡连续未通过的次数
    /// </summary>
    public int PlayerRepeatSameKeyTrack(int sortIndex)
    {
        return PlayerPrefs.GetInt(PlayerPrefsKey.RepeatSameKeyTrack.ToString() + sortIndex, 0);
    }
    public void Deal2RepeatCheckForFailed(int sortIndex)
    {
        // Each failure adds one to the stage's counter; a finish resets it to 0.
        PlayerPrefs.SetInt(PlayerPrefsKey.RepeatSameKeyTrack.ToString() + sortIndex, PlayerRepeatSameKeyTrack(sortIndex) + 1);
    }
    public void Deal2RepeatCheckForFinished(int sortIndex)
    {
        PlayerPrefs.SetInt(PlayerPrefsKey.RepeatSameKeyTrack.ToString() + sortIndex, 0);
    }
    /// <summary>
    /// 记录当前关卡数据的版本
    /// </summary>
    public void Check2DealVerson()
    {
        // Stores the version string from GameSettings under LevelDataVerson.
        PlayerPrefs.SetString(PlayerPrefsKey.LevelDataVerson.ToString(), levelRowDataVerson);
    }
    #endregion
}

/// <summary>
/// 小工具
/// </summary>
public static class MyTools
{
    public static void Easy2SeeLogWhatYouWant2See(string message)
    {
        Debug.Log(message);
    }
    /// <summary>
    /// 与已解锁关卡比较，未解锁时为负数
    /// </summary>
    public static int Easy2Compare2UnlockStageCount(int index)
    {
        // For example, with 5 unlocked: index 7 gives -2, index 5 gives 0, and index 3 gives 2.
        return DataRecord.UnlockStageCount - index;
    }
}
