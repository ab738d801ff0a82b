/*
 * Prepares the process environment, boots the host with a "save" folder under the current
 * directory, starts GameEntry and runs one frame. It then hands each line from standard input to
 * Host.Command until input ends or a command returns false.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// 启动程序：做 Unity 宿主的那一份工作（1080x1920 的安卓屏幕、入口对象、每帧循环），
/// 然后从标准输入一行读一条命令交给引擎替身执行。
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // 统计上报只发往本机：未指定 BALLBOUNCE_STATS_URL 时指向 127.0.0.1
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("BALLBOUNCE_STATS_URL")))
        {
            Environment.SetEnvironmentVariable("BALLBOUNCE_STATS_URL", "http://127.0.0.1:9993");
        }
        Host.Boot(Path.Combine(Directory.GetCurrentDirectory(), "save"));
        Host.StartEntry(typeof(GameEntry));
        Host.Frame();
        string line;
        // ReadLine returns null at the end of input, which ends the loop as well.
        while ((line = Console.ReadLine()) != null)
        {
            if (!Host.Command(line, Console.Out))
            {
                break;
            }
        }
    }
}
