/*
 * Row and sheet types for the tab-separated config tables read by WSheetData. Each public field
 * name matches a header column, and the sheet type name without SheetData gives the file name
 * under Resources/Config.
 */
using UnityEngine;

namespace GameConfig
{
    /// <summary>
    /// 场景表 Config/Scene
    /// </summary>
    public class SceneSheetData : WSheetData<SceneRowData>
    {
    }

    public class SceneRowData : WRowData
    {
        public int music;
        public int maxContentColumn;
        public int maxContentRow;
        /// <summary>
        /// Written in one cell as two comma-separated numbers, such as 1.5,2.
        /// </summary>
        public Vector2 blockSize;
        public float sideGap;
    }
}

/// <summary>
/// 声音表 Config/Audio：clip 为资源路径
/// </summary>
public class AudioSheetData : WSheetData<AudioRowData>
{
}

public class AudioRowData : WRowData
{
    public string clip;
    /// <summary>
    /// When true, the row plays on WAudioManager's looping music source instead of the one-shot
    /// effect source.
    /// </summary>
    public bool isMusic;
}

/// <summary>
/// 特效表 Config/Effect：life 为秒
/// </summary>
public class EffectSheetData : WSheetData<EffectRowData>
{
}

public class EffectRowData : WRowData
{
    public string resPath;
    public float life;
}

/// <summary>
/// 多语言表 Config/Language
/// </summary>
public class LanguageSheetData : WSheetData<LanguageRowData>
{
}

public class LanguageRowData : WRowData
{
    public string english;
    public string chinese;
}
