/// <summary>
/// 瞄准线配置表（Arrowline.txt）
/// </summary>
public class ArrowlineSheetData : WSheetData<ArrowlineRowData>
{
}

/// <summary>
/// 瞄准线配置行：key，视图路径
/// </summary>
public class ArrowlineRowData : WRowData
{
    public string resPath;
}
