/// <summary>
/// 方块与道具表：视图路径、受击音效与特效
/// </summary>
public class EntitySheetData : WSheetData<EntityRowData>
{
}

/// <summary>
/// One entity row: view resource path plus integer hit audio and hit effect values.
/// </summary>
public class EntityRowData : WRowData
{
    public string resPath;
    public int hitaudio;
    public int hiteffect;
}
