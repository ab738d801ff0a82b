using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// 测试的启动：与 example 相同的宿主步骤（入口对象 + 帧循环），存档放在新的临时目录
/// </summary>
public static class Play
{
    public static string Start(string onlineParams = null)
    {
        string dir = Path.Combine(Path.GetTempPath(), "ballbounce-tests", Guid.NewGuid().ToString("N"));
        Host.Boot(dir);
        if (onlineParams != null)
        {
            File.WriteAllText(Path.Combine(dir, "online_params.txt"), onlineParams);
        }
        Host.StartEntry(typeof(GameEntry));
        Host.Frame();
        return dir;
    }

    public static GameUIManager ui { get { return WEntry.instance.GetManager<GameUIManager>(); } }

    public static GamingScene scene { get { return WEntry.instance.GetManager<GameSceneManager>().currentScene as GamingScene; } }
}
