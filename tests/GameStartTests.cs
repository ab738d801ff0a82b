/*
 * These tests drive the game end to end with Host.Click: home, then the stage list, then a stage.
 * They compare the board that is laid out with the LevelInfo sheet row, and they check the unlock
 * comparison. They also check that a board saved after one shot comes back when the game is
 * started again on the same save directory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameStartTests
{
    [Fact]
    public void StageOnePickedFromHomeLiesOnTheBoardAsConfigured_AndALockedStageDoesNotStart()
    {
        Play.Start();
        Assert.True(Play.ui.IsPanelOnTop<HomePanel>(false));
        Assert.True(Host.Click("Button_play"));
        // The click finds the locked button, but no stage starts: ChallengePanel stays on top and
        // no blockMgr exists.
        Assert.True(Host.Click("Button_stage2"));
        Assert.True(Play.ui.IsPanelOnTop<ChallengePanel>(false));
        Assert.Null(Play.scene.blockMgr);
        Assert.True(Host.Click("Button_stage1"));
        Assert.True(Play.ui.IsPanelOnTop<GamePanel>(false));

        LevelInfoRowData stage = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<LevelInfoSheetData>().GetRowData(1001);
        string[] types = stage.typeConfig.Split('\n');
        string[] numbers = stage.numberConfig.Split('\n');
        List<string> expected = new List<string>();
        for (int r = 0; r < stage.maxRows; r++)
        {
            string[] rowTypes = types[r].Split(',');
            string[] rowNumbers = numbers[r].Split(',');
            for (int c = 0; c < rowTypes.Length; c++)
            {
                if (rowTypes[c] != "0")
                {
                    // Column c becomes x = c - 3 and row r becomes y = maxRows - r - 5. For
                    // example, with maxRows 10, the cell at r 0, c 6 is expected at 3,5. Type 21
                    // is listed with number 0, as Play.Board does for props.
                    expected.Add(rowTypes[c] + ":" + (rowTypes[c] == "21" ? "0" : rowNumbers[c]) + "@" + (c - 3) + "," + (stage.maxRows - r - 5));
                }
            }
        }
        expected.Sort(StringComparer.Ordinal);
        Assert.Equal(expected, Play.Board());
        // 最低的方块行下面留出两行空位
        float bottom = -Play.scene.gamingCamera.view_Rect.height / 2f;
        // RoundToInt(bottom + 2.5) equals -3 only when the view's bottom edge lies near -5.5, that
        // is, roughly between -6 and -5.
        Assert.Equal(-3, Mathf.RoundToInt(bottom + 2.5f));
        Assert.Null(Host.lastError);
    }

    [Fact]
    public void OnlyStagesUpToTheUnlockedOneCompareNonNegative()
    {
        Play.Start();
        // A fresh save unlocks only stage 1.
        Assert.Equal(1, DataRecord.UnlockStageCount);
        Assert.True(MyTools.Easy2Compare2UnlockStageCount(1) >= 0);
        Assert.True(MyTools.Easy2Compare2UnlockStageCount(2) < 0);
        DataRecord.UnlockStageCount = 2;
        Assert.True(MyTools.Easy2Compare2UnlockStageCount(2) >= 0);
        Assert.True(MyTools.Easy2Compare2UnlockStageCount(3) < 0);
    }

    [Fact]
    public void ABoardSavedAfterATurnIsRestoredWhenTheGameIsStartedAgain()
    {
        // The returned save directory is kept so that the second Start reuses it and loads the
        // saved board.
        string dir = Play.Start();
        Host.Click("Button_play");
        Host.Click("Button_stage1");
        Assert.True(Play.Shoot(700, 1400));
        List<string> before = Play.Board();
        // The ball count is part of what must survive the restart.
        int balls = Play.scene.ballMgr.ballsCount;

        Play.Start(null, dir);
        Host.Click("Button_play");
        Host.Click("Button_stage1");
        Assert.Equal(before, Play.Board());
        Assert.Equal(balls, Play.scene.ballMgr.ballsCount);
        Assert.Null(Host.lastError);
    }
}
