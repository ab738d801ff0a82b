/*
 * Turns tab-separated config text into rows keyed by their key field. Parse matches each header
 * name to a public field of the row type by reflection, then fills one new row per non-blank line,
 * converting each cell by field type. Parse is reached only through IWSheetData, which
 * WSheetDataPool uses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// 配置表行基类
/// </summary>
public class WRowData
{
    public int key;
}

internal interface IWSheetData
{
    void Parse(string text);
}

/// <summary>
/// 配置表：制表符分隔，首行为字段名，每行一条数据；单元格中的 \n 表示换行
/// </summary>
public class WSheetData<TRow> : IWSheetData where TRow : WRowData, new()
{
    public Dictionary<int, TRow> key2RowDataDict = new Dictionary<int, TRow>();

    public TRow GetRowData(int key)
    {
        TRow rowData;
        key2RowDataDict.TryGetValue(key, out rowData);
        return rowData;
    }

    void IWSheetData.Parse(string text)
    {
        // Removing carriage returns makes Windows line endings split the same as plain newlines.
        string[] lines = text.Replace("\r", string.Empty).Split('\n');
        string[] names = lines[0].Split('\t');
        FieldInfo[] fields = new FieldInfo[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            // A header with no matching public field maps to null, and its column is skipped.
            fields[i] = typeof(TRow).GetField(names[i].Trim());
        }
        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i].Trim().Length == 0)
            {
                continue;
            }
            string[] cells = lines[i].Split('\t');
            TRow rowData = new TRow();
            // Stops at the shorter of the header and the row, so missing trailing cells leave
            // fields at their defaults.
            for (int j = 0; j < fields.Length && j < cells.Length; j++)
            {
                if (fields[j] != null)
                {
                    // A literal backslash-n in a cell becomes a real newline before conversion.
                    fields[j].SetValue(rowData, ParseValue(fields[j].FieldType, cells[j].Replace("\\n", "\n")));
                }
            }
            // A repeated key replaces the earlier row, and a table without a key column puts every
            // row at key 0, so only the last one survives.
            key2RowDataDict[rowData.key] = rowData;
        }
    }

    private static object ParseValue(Type type, string cell)
    {
        CultureInfo culture = CultureInfo.InvariantCulture;
        if (type == typeof(string))
        {
            return cell;
        }
        // Strings keep their whitespace, while other types are trimmed first.
        cell = cell.Trim();
        if (type == typeof(int))
        {
            // An empty cell gives 0; invariant culture makes 1.5 parse the same whatever the
            // device locale.
            return cell.Length == 0 ? 0 : int.Parse(cell, culture);
        }
        if (type == typeof(float))
        {
            return cell.Length == 0 ? 0f : float.Parse(cell, culture);
        }
        if (type == typeof(bool))
        {
            // Only 1 or true in any letter case count as true; anything else, including an empty
            // cell, is false.
            return cell == "1" || cell.ToLower() == "true";
        }
        if (type == typeof(Vector2))
        {
            string[] parts = cell.Split(',');
            return new Vector2(float.Parse(parts[0], culture), float.Parse(parts[1], culture));
        }
        // Field types other than these five give null.
        return null;
    }
}
