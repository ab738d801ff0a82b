namespace GameEnumUtil
{
    /// <summary>
    /// 本地存档（PlayerPrefs）用到的全部键
    /// </summary>
    public enum PlayerPrefsKey
    {
        CoinsNumber,
        UnlockStageCount,
        PlayStageTrack,
        IsShowRateBoard,
        IsRate,
        ShowIconTrack,
        StageScore,
        StageStars,
        StageBallsMessage,
        StageBlocksMessage,
        StageInfoMessage,
        RepeatSameKeyTrack,
        LevelDataVerson,
        AdjustDay,
        AdjustPlayTime,
        AdjustPlayTurns,
        AdjustEventSent,
    }
}

/// <summary>
/// 传给方块管理器的消息类型
/// </summary>
public static class EMessageType
{
    /// <summary>
    /// 关卡界面（记录关卡开始方式）
    /// </summary>
    public const int Stage_UI = 2;
}

/// <summary>
/// 消息类型（与 EMessageType 取值一致）
/// </summary>
public enum EnumMessageType
{
    EnumMessageType_PauseGameTime = 2,
}

/// <summary>
/// 推荐图标所在界面
/// </summary>
public enum IconType
{
    overIcon,
    homeIcon,
}

/// <summary>
/// 关卡（场景表的 key）
/// </summary>
public enum EnumLevel
{
    HomeLevel = 10001,
}

/// <summary>
/// 图集类型
/// </summary>
public enum EAtlasType
{
    Game_Atlas,
}
