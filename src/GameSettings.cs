/*
 * Reads name/value settings from a Tab-separated text asset on the first lookup and caches them
 * for all later ones. The statistics address is taken from an environment variable when that
 * variable is set and not empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 随游戏数据发布的设置（Resources/Config/Settings.txt：name 与 value 以 Tab 分隔）
/// 环境变量 BALLBOUNCE_STATS_URL 若设置则覆盖统计地址
/// </summary>
public static class GameSettings
{
    private static Dictionary<string, string> _settings;

    /// <summary>
    /// 统计上报地址
    /// </summary>
    public static string statisticsURL
    {
        get
        {
            string url = Environment.GetEnvironmentVariable("BALLBOUNCE_STATS_URL");
            return string.IsNullOrEmpty(url) ? GetSetting("statisticsURL") : url;
        }
    }
    /// <summary>
    /// 关卡数据版本
    /// </summary>
    public static string levelDataVersion { get { return GetSetting("levelDataVersion"); } }

    private static string GetSetting(string name)
    {
        if (_settings == null)
        {
            _settings = new Dictionary<string, string>();
            foreach (string line in Resources.Load<TextAsset>("Config/Settings").text.Split('\n'))
            {
                // A trailing '\r' from CRLF files is removed. Lines with fewer than two cells are
                // skipped, extra columns are ignored, and a repeated name keeps its last value.
                string[] cells = line.TrimEnd('\r').Split('\t');
                if (cells.Length > 1)
                {
                    _settings[cells[0]] = cells[1];
                }
            }
        }
        string value;
        // An unknown name returns an empty string.
        return _settings.TryGetValue(name, out value) ? value : string.Empty;
    }
}
