/*
 * Static helpers: localized text lookup from the Language sheet, and recursive walks of a
 * GameObject hierarchy used by panels and pooled UI.
 */
using UnityEngine;

/// <summary>
/// 常用工具
/// </summary>
public static class WTools
{
    #region 多语言
    public static string GetLanguageText(int key)
    {
        return GetLanguageText(key, Application.systemLanguage);
    }

    /// <summary>
    /// 中文取 chinese 列（空时取英文），其余语言取 english 列；未知 key 返回 key
    /// </summary>
    public static string GetLanguageText(int key, SystemLanguage language)
    {
        LanguageRowData rowData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<LanguageSheetData>().GetRowData(key);
        if (rowData == null)
        {
            // An unknown key comes back as its own number, so it shows on screen rather than
            // blank.
            return key.ToString();
        }
        // Any of the three Chinese variants selects the chinese column; an empty chinese cell
        // falls back to english.
        bool isChinese = language == SystemLanguage.Chinese || language == SystemLanguage.ChineseSimplified || language == SystemLanguage.ChineseTraditional;
        if (isChinese && !string.IsNullOrEmpty(rowData.chinese))
        {
            return rowData.chinese;
        }
        return rowData.english;
    }
    #endregion

    #region 节点
    public static void SetLayer(GameObject go, int layer, bool children)
    {
        go.layer = layer;
        if (children)
        {
            for (int i = 0; i < go.transform.childCount; i++)
            {
                // The recursion reaches every descendant, not just direct children.
                SetLayer(go.transform.GetChild(i).gameObject, layer, true);
            }
        }
    }

    /// <summary>
    /// 深度优先按名字查找节点（含根节点）
    /// </summary>
    internal static Transform FindNode(Transform root, string nodeName)
    {
        // The root is checked first and then its children in order, so the first match depth-first
        // wins.
        if (root.name == nodeName)
        {
            return root;
        }
        for (int i = 0; i < root.childCount; i++)
        {
            Transform node = FindNode(root.GetChild(i), nodeName);
            if (node != null)
            {
                return node;
            }
        }
        return null;
    }
    #endregion
}
