/*
 * Caches sprites per atlas type. On the first request for a type, it reads that atlas's name list
 * from Resources and loads each listed sprite. Later requests are answered from the cache.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 图集池：按图集类型缓存其中的精灵（图集清单在 Resources/Atlas/&lt;图集名&gt;.txt，一行一个名字）
/// </summary>
public class GameAtlasPool : WLogic
{
    #region 变量
    private Dictionary<EAtlasType, Dictionary<string, Sprite>> _atlasDict = new Dictionary<EAtlasType, Dictionary<string, Sprite>>();
    #endregion

    /// <summary>
    /// 获取图集中的精灵，图集中没有则为 null
    /// </summary>
    public Sprite GetSprite(EAtlasType type, string name)
    {
        Dictionary<string, Sprite> sprites;
        if (!_atlasDict.TryGetValue(type, out sprites))
        {
            sprites = new Dictionary<string, Sprite>();
            // The path comes from the enum name, for example "Atlas/Game_Atlas". Trim removes a
            // trailing '\r', and blank lines are skipped.
            foreach (string line in Resources.Load<TextAsset>("Atlas/" + type).text.Split('\n'))
            {
                string spriteName = line.Trim();
                if (spriteName.Length > 0)
                {
                    // A repeated name overwrites the earlier entry; a name with no matching sprite
                    // is stored as null.
                    sprites[spriteName] = Resources.Load<Sprite>(spriteName);
                }
            }
            _atlasDict[type] = sprites;
        }
        Sprite sprite;
        // A name not in the list returns null.
        sprites.TryGetValue(name, out sprite);
        return sprite;
    }
}
