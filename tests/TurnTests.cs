/*
 * Plays whole turns of the ball game through simulated touches and the scene's GM calls, then
 * reads the board as a list of text entries to check hits, kills, row movement, bombs and saved
 * progress. ShootUntil and ClearStageOne wrap the press, release and wait cycle that several tests
 * use. ShownText, also used by ScreenTests, reads a node's text from Host.Show. Board entries look
 * like 1:2@0,-3, and in these tests moving down a row lowers the last number by one.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class TurnTests
{
    [Fact]
    public void HoldingTheTouchAreaAimsTheLine_AndReleasingShootsTheBallsOneAfterAnother()
    {
        Play.StartStage(1);
        int shots = 0;
        Play.scene.ballMgr.onShootBall += () => shots++;
        Transform arrow = Play.scene.blockMgr.blocksTf.parent.Find("arrow_line");
        Assert.False(arrow.gameObject.activeSelf);
        Host.Press("TouchArea", 540, 1500);
        Assert.True(Play.scene.isTouching);
        Assert.True(arrow.gameObject.activeSelf);
        // Pressing straight below the launch point aims at 0 degrees; dragging to x = 270 turns
        // the arrow to about 12.
        Assert.Equal(0, Mathf.RoundToInt(arrow.eulerAngles.z));
        Host.Drag(270, 1500);
        Assert.Equal(12, Mathf.RoundToInt(arrow.eulerAngles.z));
        Host.Release();
        Assert.False(Play.scene.isTouching);
        Assert.False(arrow.gameObject.activeSelf);
        // Balls leave one at a time: at most one is out on release, and all five are out after a
        // second.
        Assert.True(shots <= 1);
        Host.Wait(1f);
        Assert.Equal(5, shots);
    }

    [Fact]
    public void BallsLowerWhatTheyHit_KillItAtZero_PickUpTheProp_AndTheBoardComesDownARow()
    {
        Play.StartStage(1);
        List<string> before = Play.Board();
        Assert.Contains("1:2@0,-3", before);
        Assert.Contains("21:0@0,-2", before);
        Assert.True(Play.Shoot(540, 1500));
        List<string> after = Play.Board();
        // One killed block and the picked-up prop leave the board, so the count drops by two; the
        // prop adds a sixth ball and the kill scores 10.
        Assert.Equal(before.Count - 2, after.Count);
        Assert.Contains("1:1@-3,-4", after);
        Assert.Contains("1:2@-1,-2", after);
        Assert.Equal(6, Play.scene.ballMgr.ballsCount);
        Assert.Equal(10, Play.scene.blockMgr.presentScore);
        Assert.Equal(1, Play.scene.blockMgr.precentLevel);
        Assert.Null(Host.lastError);
    }

    [Fact]
    public void BombsCrashTheirRowAndColumnOrTheSquareAroundThem()
    {
        Play.StartStage(3);
        // 第 3 关：双向炸弹（数字 2）在第 7 行第 2 列，圆形炸弹（数字 1）在第 5 行第 1 列
        Play.scene.HitBlocksByRow(7);
        Play.scene.HitBlocksByRow(7);
        List<string> board = Play.Board();
        Assert.DoesNotContain(board, b => b.EndsWith(",2"));
        Assert.DoesNotContain(board, b => b.Contains("@-1,") && !b.StartsWith("21:"));
        Assert.Contains("9:1@-2,0", board);
        // Hitting column 1 sets off the round bomb at -2,0, which clears the square around it:
        // -3,1 and -3,-1 go, while -2,-2 and -3,-3 lie outside it and stay.
        Play.scene.HitBlocksByColumn(1);
        board = Play.Board();
        Assert.Contains("4:1@-2,-2", board);
        Assert.DoesNotContain("9:1@-2,0", board);
        Assert.DoesNotContain("3:3@-3,1", board);
        Assert.DoesNotContain("1:2@-3,-1", board);
        Assert.Contains("1:1@-3,-3", board);
        Assert.Null(Host.lastError);
    }

    private static bool ShootUntil(Func<bool> done, int shots)
    {
        // Takes at most the given number of turns and stops early once done holds; each turn waits
        // up to 30 s for the next aim or for done.
        for (int i = 0; i < shots && !done(); i++)
        {
            Host.Press("TouchArea", 540, 1500);
            Host.Release();
            Play.WaitUntil(() => Play.scene.isReady || done(), 30f);
        }
        return done();
    }

    private static void ClearStageOne()
    {
        Play.StartStage(1);
        Assert.True(Play.Shoot(700, 1400));
        Assert.True(Play.Shoot(300, 1400));
        // The third shot is pressed directly and followed by a wait of up to 30 s for the pass
        // panel.
        Host.Press("TouchArea", 270, 420);
        Host.Release();
        Assert.True(Play.WaitUntil(() => Play.ui.IsPanelOnTop<StapassPanel>(false), 30f));
    }

    [Fact]
    public void ALongFlightOffersSpeedAndRecycle_SpeedScalesTime_AndRecycleEndsTheTurn()
    {
        Play.StartStage(2);
        // Sixty extra balls keep the turn in flight long enough for the buttons to appear.
        Play.scene.AddTempBalls(60, 1);
        Host.Press("TouchArea", 540, 1500);
        Host.Release();
        Host.Wait(4.5f);
        // Recycle is not offered at 4.5 s, but both buttons are at 5.5 s.
        Assert.False(Host.Click("Button_recycle"));
        Host.Wait(1f);
        Assert.True(Host.Click("Button_speed"));
        Assert.Equal(2f, Time.timeScale);
        Assert.True(Host.Click("Button_recycle"));
        Assert.True(Play.WaitUntil(() => Play.scene.isReady, 1f));
        // Recycling ends the turn, puts the speed back to 1 and counts the turn, leaving level 1.
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1, Play.scene.blockMgr.precentLevel);
    }

    [Fact]
    public void AtTheEndOfATurnTheNextConfigRowEntersAtTheTop_TheBoardIsSaved_AndTemporaryBallsRunOut()
    {
        Play.StartStage(2);
        Assert.True(Play.scene.AddTempBalls(2, 1));
        Assert.Equal(2, Play.scene.ballMgr.tempAddBallCount);
        Assert.True(Play.Shoot(1080, 1500));
        List<string> board = Play.Board();
        // The next config row 13,15,13,14,13 enters at the top, at y = 4.
        foreach (string block in new[] { "5:13@-3,4", "1:15@-1,4", "1:13@0,4", "1:14@1,4", "6:13@3,4" })
        {
            Assert.Contains(block, board);
        }
        Assert.Equal("2", ShownText("Text_rows"));
        // Temporary balls were added for one turn, so the count is 0 after it; the board is saved
        // under stage key 1002.
        Assert.Equal(0, Play.scene.ballMgr.tempAddBallCount);
        Assert.True(DataRecord.HasStageMessage(1002));
    }

    public static string ShownText(string node)
    {
        // Host.Show gives one line per node as path | text. The first line whose path ends in the
        // node name wins, its text is trimmed, and null means no node matched.
        foreach (string line in Host.Show().Split('\n'))
        {
            if (line.Contains("/" + node + " |"))
            {
                return line.Split('|')[1].Trim();
            }
        }
        return null;
    }

    [Fact]
    public void ABlockAtTheFailLineOffersOneRevive_ItClearsThreeRows_AndTheNextFailEndsTheStage()
    {
        Play.StartStage(2);
        // Up to four turns bring a block to the fail line and the revive offer.
        Assert.True(ShootUntil(() => Play.ui.IsPanelOnTop<RevivePanel>(false), 4));
        Assert.True(Host.Click("Button_continue"));
        Assert.True(Play.ui.IsPanelOnTop<GamePanel>(false));
        Assert.False(Play.scene.blockMgr.isCanRevive);
        // Continuing clears three rows, so no block other than props sits below y = -3, and a
        // second revive is not offered.
        Assert.DoesNotContain(Play.Board(), b => !b.StartsWith("21:") && int.Parse(b.Split(',')[1]) < -3);
        Assert.True(ShootUntil(() => Play.ui.IsPanelOnTop<StafailPanel>(false), 6));
        // The next fail ends the stage and records one repeated fail on stage 2.
        Assert.Equal(1, DataSingleton.Instance.PlayerRepeatSameKeyTrack(2));
    }

    [Fact]
    public void TheReviveCountdownRunsFasterWhileHeld_AndRunningOutFailsTheStage()
    {
        Play.StartStage(2);
        Assert.True(ShootUntil(() => Play.ui.IsPanelOnTop<RevivePanel>(false), 4));
        // While the background is held the countdown runs faster: the panel is still up at 1.5 s
        // and the stage has failed by 1.8 s.
        Assert.True(Host.Press("BackGround", 540, 960));
        Host.Wait(1.5f);
        Assert.True(Play.ui.IsPanelOnTop<RevivePanel>(false));
        Host.Wait(0.3f);
        Assert.True(Play.ui.IsPanelOnTop<StafailPanel>(false));
    }

    [Fact]
    public void ClearingTheBoardPassesTheStage_WithStars_FirstThreeStarCoins_AndTheNextStageUnlocked()
    {
        ClearStageOne();
        Assert.Equal(3, DataRecord.GetStageStarsByIndex(1));
        Assert.Equal(2, DataRecord.UnlockStageCount);
        Host.Wait(2f);
        // Coins rise from 500 to 505 for the first three-star pass once the two-second wait is
        // over; the stage's saved board is cleared.
        Assert.Equal(505, DataSingleton.Instance.GameCoin);
        Assert.Equal("505", ShownText("Text_coins"));
        Assert.False(DataRecord.HasStageMessage(1001));
    }

    [Fact]
    public void AFinishedStageIsReportedToTheStatisticsAddress()
    {
        HttpListener listener = new HttpListener();
        // The port depends on the process id and falls within 20000–39999, so runs in separate
        // processes listen on different ports.
        int port = 20000 + Environment.ProcessId % 20000;
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Play.statisticsURL = "http://127.0.0.1:" + port;
        try
        {
            Task<HttpListenerContext> request = listener.GetContextAsync();
            ClearStageOne();
            // Frames are pumped up to 300 times with 10 ms sleeps while waiting for the report
            // request.
            for (int i = 0; i < 300 && !request.IsCompleted; i++)
            {
                Host.Frame();
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(request.IsCompleted);
            string query = request.Result.Request.Url.Query;
            // The report carries stcs_type=2 and the stage key 1001 among its parameters.
            Assert.Contains("stcs_type=2&i_param1=1&i_param2=2&i_param3=110&i_param4=1&i_param9=1001", query);
            request.Result.Response.Close();
        }
        finally
        {
            // The finally block points statistics at another local port and stops the listener
            // even when an assert fails.
            Play.statisticsURL = "http://127.0.0.1:9";
            listener.Stop();
        }
    }

    [Fact]
    public void TheGmCallsWorkOnARunningStage()
    {
        Play.StartStage(1);
        List<string> start = Play.Board();
        Assert.True(Play.scene.AddTempBalls(3, 2));
        // Three extra balls on top of five give 8.
        Assert.Equal(8, Play.scene.ballMgr.ballsCount);
        Play.scene.HitBlocksByRow(2);
        // Hitting row 2 (y = -3) lowers the 1:2 block there to 1:1, and crashing that row then
        // removes everything at y = -3.
        Assert.Contains("1:1@0,-3", Play.Board());
        Play.scene.CrashBlocksByRow(2);
        Assert.DoesNotContain(Play.Board(), b => b.EndsWith(",-3"));
        Play.scene.CrashtBlocksByColumn(1);
        Assert.DoesNotContain(Play.Board(), b => b.StartsWith("3:"));
        Play.scene.HitAllBlock(1, false);
        // Only these three entries remain after hitting all blocks with 1.
        Assert.Equal(new List<string> { "1:1@-1,-1", "1:1@1,-1", "21:0@0,-2" }, Play.Board());
        Play.scene.Back2LastStep();
        // Back2LastStep restores the opening board and the five base balls while keeping the three
        // temporary ones.
        Assert.Equal(start, Play.Board());
        Assert.Equal(5, Play.scene.ballMgr.ballsCount - Play.scene.ballMgr.tempAddBallCount);
        Assert.Equal(3, Play.scene.ballMgr.tempAddBallCount);
        Play.scene.HitAllBlock(1f);
        // The single-argument HitAllBlock passes the stage within a second.
        Assert.True(Play.WaitUntil(() => Play.ui.IsPanelOnTop<StapassPanel>(false), 1f));
        Assert.Null(Host.lastError);
    }
}
