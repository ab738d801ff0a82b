/// <summary>
/// 关卡表：typeConfig / numberConfig 每行7列逗号分隔，行间以换行分隔，自上而下
/// </summary>
public class LevelInfoSheetData : WSheetData<LevelInfoRowData>
{
}

/// <summary>
/// One level row; levelInfoDataList orders rows by sortIndex, which DataRecord also appends to
/// per-stage keys.
/// </summary>
public class LevelInfoRowData : WRowData
{
    public int sortIndex;
    public int maxRows;
    public int blockCount;
    public int bestScore;
    public int ballCount;
    public string typeConfig;
    public string numberConfig;
}
