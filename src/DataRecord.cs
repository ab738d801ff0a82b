/*
 * Keeps stage progress, counters and one mid-stage snapshot in PlayerPrefs, with every key built
 * from a PlayerPrefsKey name and, for per-stage values, the stage sortIndex appended. A saved
 * stage is spread over three keys: ball state, the two block grids joined by '|', and six
 * comma-separated info integers that end with the stage sortIndex and key. HasStageMessage matches
 * a snapshot to a stage by that last integer, and ClearStageMessage removes all three keys
 * together. Grids are flattened by Array2String and read back in place by String2Array, so callers
 * must pass arrays already sized to the board.
 */
using System;
using UnityEngine;
using GameEnumUtil;

/// <summary>
/// 本地存档：关卡进度、统计次数与中途保存的关卡（数组以字符串保存）
/// </summary>
public static class DataRecord
{
    #region 进度与统计
    /// <summary>
    /// 已解锁的最远关卡 sortIndex，从 1 开始
    /// </summary>
    public static int UnlockStageCount
    {
        // Defaults to 1, so on a fresh install the first stage counts as unlocked.
        get { return PlayerPrefs.GetInt(PlayerPrefsKey.UnlockStageCount.ToString(), 1); }
        set { PlayerPrefs.SetInt(PlayerPrefsKey.UnlockStageCount.ToString(), value); }
    }
    public static int PlayStageTrack
    {
        get { return PlayerPrefs.GetInt(PlayerPrefsKey.PlayStageTrack.ToString(), 0); }
        set { PlayerPrefs.SetInt(PlayerPrefsKey.PlayStageTrack.ToString(), value); }
    }
    public static int IsShowRateBoard
    {
        get { return PlayerPrefs.GetInt(PlayerPrefsKey.IsShowRateBoard.ToString(), 0); }
        set { PlayerPrefs.SetInt(PlayerPrefsKey.IsShowRateBoard.ToString(), value); }
    }
    public static bool IsRate
    {
        // Stored as 1 or 0; any other stored integer reads back as false.
        get { return PlayerPrefs.GetInt(PlayerPrefsKey.IsRate.ToString(), 0) == 1; }
        set { PlayerPrefs.SetInt(PlayerPrefsKey.IsRate.ToString(), value ? 1 : 0); }
    }
    public static int ShowIconTrack
    {
        get { return PlayerPrefs.GetInt(PlayerPrefsKey.ShowIconTrack.ToString(), 0); }
        set { PlayerPrefs.SetInt(PlayerPrefsKey.ShowIconTrack.ToString(), value); }
    }
    #endregion

    #region 关卡分数与星级
    public static void SetStageScoreByIndex(int sortIndex, int score)
    {
        // The sortIndex is appended to the enum name, so stage 3 is stored under "StageScore3".
        PlayerPrefs.SetInt(PlayerPrefsKey.StageScore.ToString() + sortIndex, score);
    }
    public static int GetStageStarsByIndex(int sortIndex)
    {
        return PlayerPrefs.GetInt(PlayerPrefsKey.StageStars.ToString() + sortIndex, 0);
    }
    public static void SetStageStarsByIndex(int sortIndex, int stars)
    {
        PlayerPrefs.SetInt(PlayerPrefsKey.StageStars.ToString() + sortIndex, stars);
    }
    #endregion

    #region 中途保存的关卡
    /// <summary>
    /// 保存小球：数目,临时数目,发射位置
    /// </summary>
    public static void SaveStageBallsMessage(int ballCount, int tempBallCount, float positionX)
    {
        // X is written with the invariant culture so its decimal mark is always '.', never ','.
        // Otherwise the comma separator would be ambiguous. For example, (5, 2, 1.5) is stored as
        // "5,2,1.5".
        PlayerPrefs.SetString(PlayerPrefsKey.StageBallsMessage.ToString(), ballCount + "," + tempBallCount + "," + positionX.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }
    public static void GetStageBallsMessage(out int ballCount, out int tempBallCount, out float positionX)
    {
        // With nothing saved, the default "0,0,0" yields zero for all three outputs.
        string[] values = PlayerPrefs.GetString(PlayerPrefsKey.StageBallsMessage.ToString(), "0,0,0").Split(',');
        ballCount = int.Parse(values[0]);
        tempBallCount = int.Parse(values[1]);
        // Parsed with the same invariant culture that wrote it, so the value round-trips whatever
        // the device locale is.
        positionX = float.Parse(values[2], System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// 保存方块：两个数组（行以 ';' 分隔，列以 ',' 分隔）与 下移次数,待出行,分数,可复活,sortIndex,key
    /// </summary>
    public static bool SaveStageBlocksMessage(int[,] typeArray, int[,] numArray, int downCounter, int num2show, int score, int isCanRevive, int sortIndex, int key)
    {
        // Grid strings contain only digits, signs, ',' and ';'. Because '|' never appears inside
        // them, splitting on it gives back exactly the two grids.
        PlayerPrefs.SetString(PlayerPrefsKey.StageBlocksMessage.ToString(), Array2String(typeArray) + "|" + Array2String(numArray));
        // The order here (down counter, rows to show, score, revive flag, sortIndex, key) must
        // match the indices that GetStageBlocksMessage and HasStageMessage read.
        PlayerPrefs.SetString(PlayerPrefsKey.StageInfoMessage.ToString(), string.Join(",", downCounter, num2show, score, isCanRevive, sortIndex, key));
        PlayerPrefs.Save();
        // Always returns true once both strings are written.
        return true;
    }
    /// <summary>
    /// 读取方块；后两个输出是保存时的 sortIndex 与 key
    /// </summary>
    public static void GetStageBlocksMessage(int[,] typeArray, int[,] numArray, out int saveDownCounter, out int num2show, out int score, out int isCanRevive, out int savedSortIndex, out int savedKey)
    {
        // The default "|" splits into two empty strings, so when no blocks are saved String2Array
        // leaves both arrays as the caller passed them.
        string[] arrays = PlayerPrefs.GetString(PlayerPrefsKey.StageBlocksMessage.ToString(), "|").Split('|');
        String2Array(arrays[0], typeArray);
        String2Array(arrays[1], numArray);
        // info[0..5] follow the order in which SaveStageBlocksMessage joined them.
        int[] info = GetStageInfo();
        saveDownCounter = info[0];
        num2show = info[1];
        score = info[2];
        isCanRevive = info[3];
        savedSortIndex = info[4];
        savedKey = info[5];
    }
    /// <summary>
    /// 是否存在该关卡（key）中途保存的游戏
    /// </summary>
    public static bool HasStageMessage(int key)
    {
        // HasKey is checked first so that, with no save present, the default info (key 0) is not
        // taken as a match for a stage whose key is 0.
        return PlayerPrefs.HasKey(PlayerPrefsKey.StageInfoMessage.ToString()) && GetStageInfo()[5] == key;
    }
    public static void ClearStageMessage()
    {
        // All three keys go together, so HasStageMessage is false afterwards and later reads fall
        // back to defaults.
        PlayerPrefs.DeleteKey(PlayerPrefsKey.StageBallsMessage.ToString());
        PlayerPrefs.DeleteKey(PlayerPrefsKey.StageBlocksMessage.ToString());
        PlayerPrefs.DeleteKey(PlayerPrefsKey.StageInfoMessage.ToString());
        PlayerPrefs.Save();
    }
    #endregion

    #region 工具
    private static int[] GetStageInfo()
    {
        // Each field goes through int.Parse, so text that is not an integer makes this throw a
        // FormatException.
        return Array.ConvertAll(PlayerPrefs.GetString(PlayerPrefsKey.StageInfoMessage.ToString(), "0,0,0,0,0,0").Split(','), int.Parse);
    }
    /// <summary>
    /// Rows are joined by ';' and cells by ','. For example, a 2x3 grid {{1,2,3},{4,5,6}} becomes
    /// "1,2,3;4,5,6".
    /// </summary>
    private static string Array2String(int[,] array)
    {
        string[] rows = new string[array.GetLength(0)];
        for (int i = 0; i < rows.Length; i++)
        {
            int[] row = new int[array.GetLength(1)];
            for (int j = 0; j < row.Length; j++)
            {
                row[j] = array[i, j];
            }
            rows[i] = string.Join(",", row);
        }
        return string.Join(";", rows);
    }
    private static void String2Array(string str, int[,] array)
    {
        // Empty input leaves the array unchanged.
        if (string.IsNullOrEmpty(str))
        {
            return;
        }
        string[] rows = str.Split(';');
        // Bounded by both the stored size and the array size. Extra stored rows or cells are
        // ignored, and cells with no stored value keep their current contents.
        for (int i = 0; i < rows.Length && i < array.GetLength(0); i++)
        {
            string[] cells = rows[i].Split(',');
            for (int j = 0; j < cells.Length && j < array.GetLength(1); j++)
            {
                array[i, j] = int.Parse(cells[j]);
            }
        }
    }
    #endregion
}
