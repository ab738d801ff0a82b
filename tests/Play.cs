/*
 * This is the test harness. It boots the game through Host in a save directory, which is new
 * unless one is passed in, and runs the first frame. It also gives shortcuts to the UI manager and
 * the current gaming scene, and a way to enter a stage from the home screen. Other helpers capture
 * console output, shoot and wait until the scene is ready, and take a sorted snapshot of the
 * board. Parallel tests are turned off because Console.SetOut, the environment variable and
 * WEntry.instance are process-wide, and concurrent boots would mix them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// 测试的启动：与 example 相同的宿主步骤（入口对象 + 帧循环），存档放在新的临时目录
/// </summary>
public static class Play
{
    public static string Start(string onlineParams = null, string dir = null)
    {
        // The variable is set before Boot, so each game start reads the current statisticsURL.
        Environment.SetEnvironmentVariable("BALLBOUNCE_STATS_URL", statisticsURL);
        // A new GUID folder gives each test an empty save. Passing an earlier dir reuses that
        // test's save.
        dir = dir ?? Path.Combine(Path.GetTempPath(), "ballbounce-tests", Guid.NewGuid().ToString("N"));
        Host.Boot(dir);
        if (onlineParams != null)
        {
            // The file is written before the entry starts, so the game reads these values from the
            // beginning.
            File.WriteAllText(Path.Combine(dir, "online_params.txt"), onlineParams);
        }
        Host.StartEntry(typeof(GameEntry));
        // One frame runs before returning, so tests find the home panel already open.
        Host.Frame();
        return dir;
    }

    /// <summary>
    /// 统计上报地址：本机上没有监听的端口，除非测试自己开了监听
    /// </summary>
    public static string statisticsURL = "http://127.0.0.1:9";

    public static GameUIManager ui { get { return WEntry.instance.GetManager<GameUIManager>(); } }

    /// <summary>
    /// This is null whenever the current scene is not a GamingScene, for example before a stage is
    /// entered.
    /// </summary>
    public static GamingScene scene { get { return WEntry.instance.GetManager<GameSceneManager>().currentScene as GamingScene; } }

    /// <summary>
    /// 启动后从主页进入关卡列表并点开该关（需要时先解锁）
    /// </summary>
    public static void StartStage(int sortIndex, string onlineParams = null)
    {
        Start(onlineParams);
        // The unlock count is only ever raised, never lowered, before the stage button is clicked.
        if (DataRecord.UnlockStageCount < sortIndex)
        {
            DataRecord.UnlockStageCount = sortIndex;
        }
        Host.Click("Button_play");
        Host.Click("Button_stage" + sortIndex);
    }

    /// <summary>
    /// 运行 action 并返回其间打印的内容（广告、音效、打开网址都打印一行）
    /// </summary>
    public static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            action();
        }
        finally
        {
            // The real console is restored even if the action throws. Anything the action printed
            // is returned as one string.
            Console.SetOut(console);
        }
        return printed.ToString();
    }

    public static bool Shoot(float x, float y)
    {
        Host.Press("TouchArea", x, y);
        Host.Release();
        // The touch is pressed and released, then the harness waits up to 30 s of game time for
        // the scene to report ready. The result is false on timeout.
        return WaitUntil(() => scene.isReady, 30f);
    }

    public static bool WaitUntil(Func<bool> done, float seconds)
    {
        // The condition is checked before each 0.1 s step, so 30 s means at most 300 waits. The
        // final check still catches a condition that turned true on the last step.
        for (float t = 0; t < seconds && !done(); t += 0.1f)
        {
            Host.Wait(0.1f);
        }
        return done();
    }

    /// <summary>
    /// 棋盘上每个方块与道具：类型:数字@x,y（世界坐标取整）
    /// </summary>
    public static List<string> Board()
    {
        List<string> board = new List<string>();
        Transform blocksTf = scene.blockMgr.blocksTf;
        for (int i = 0; i < blocksTf.childCount; i++)
        {
            Transform child = blocksTf.GetChild(i);
            BaseBlock block = scene.blockMgr.GetEntityByTransform<BaseBlock>(child);
            BaseProp prop = scene.blockMgr.GetEntityByTransform<BaseProp>(child);
            // A block wins over a prop on the same child. Destroyed entities are skipped, and
            // props are always printed with number 0.
            if (block != null && !block.isDestroyed)
            {
                board.Add(block.entityType + ":" + block.number + "@" + Mathf.RoundToInt(child.position.x) + "," + Mathf.RoundToInt(child.position.y));
            }
            else if (prop != null && !prop.isDestroyed)
            {
                board.Add(prop.entityType + ":0@" + Mathf.RoundToInt(child.position.x) + "," + Mathf.RoundToInt(child.position.y));
            }
        }
        // An ordinal sort makes the snapshot independent of child order, so two boards compare
        // equal whenever they hold the same entities.
        board.Sort(StringComparer.Ordinal);
        return board;
    }
}
