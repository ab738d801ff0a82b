/*
 * Loads config sheets from Resources/Config on first request and caches each by type and file
 * name, so later requests return the same parsed object.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 配置表池：从 Resources/Config 加载并缓存
/// </summary>
public class WSheetDataPool
{
    private Dictionary<string, object> _sheetDict = new Dictionary<string, object>();

    public T GetSheet<T>() where T : new()
    {
        return GetSheet<T>(string.Empty);
    }

    /// <summary>
    /// name 为空时用类名去掉 SheetData 作为文件名
    /// </summary>
    public T GetSheet<T>(string name) where T : new()
    {
        if (string.IsNullOrEmpty(name))
        {
            name = typeof(T).Name;
            if (name.EndsWith("SheetData"))
            {
                // For example, LanguageSheetData becomes Language and is loaded from
                // Config/Language.
                name = name.Substring(0, name.Length - "SheetData".Length);
            }
        }
        // The type is part of the key, so two sheet types reading the same file stay separate.
        string cacheKey = typeof(T).FullName + "/" + name;
        object sheet;
        if (!_sheetDict.TryGetValue(cacheKey, out sheet))
        {
            T newSheet = new T();
            TextAsset textAsset = Resources.Load<TextAsset>("Config/" + name);
            if (textAsset != null)
            {
                ((IWSheetData)newSheet).Parse(textAsset.text);
            }
            else
            {
                // The empty sheet is still cached, so the absent file is logged once and later
                // lookups return null rows.
                Debug.LogError("缺少配置表 Config/" + name);
            }
            sheet = newSheet;
            _sheetDict.Add(cacheKey, sheet);
        }
        return (T)sheet;
    }
}
