/*
 * Checks stage rules on the block manager: the per-turn kill combo, star awards on finishing, and
 * easing of new rows after repeated fails.
 */
using UnityEngine;
using Xunit;

public class StageRulesTests
{
    [Fact]
    public void TheNthKillOfATurnScoresNTimesItsBase_UntilTheComboIsReset()
    {
        Play.StartStage(1);
        BaseBlockMgr blocks = Play.scene.blockMgr;
        blocks.CalculateCrashedScore(10, Vector3.zero);
        blocks.CalculateCrashedScore(10, Vector3.zero);
        blocks.CalculateCrashedScore(10, Vector3.zero);
        // Kill n of a turn scores n times its base: 10 + 20 + 30 = 60.
        Assert.Equal(60, blocks.presentScore);
        // A zero score with the reset flag restarts the combo, so the next kill is worth 10 again,
        // giving 70.
        blocks.CalculateCrashedScore(0, Vector3.zero, true);
        blocks.CalculateCrashedScore(10, Vector3.zero);
        Assert.Equal(70, blocks.presentScore);
    }

    [Theory]
    [InlineData(2, 1, 2)]
    [InlineData(1, 0, 1)]
    [InlineData(2, 3, 3)]
    public void StarsFollowTheScoreAgainstTheTarget_AndAreNeverLowered(int kills, int starsBefore, int stars)
    {
        Play.StartStage(1);
        DataRecord.SetStageStarsByIndex(1, starsBefore);
        // 第 1 关 7 个方块，目标 77 分：60 分（78%）两星，30 分一星
        for (int i = 0; i < kills + 1; i++)
        {
            // The loop runs kills + 1 times, so kills = 2 scores 60 for two stars and kills = 1
            // scores 30 for one; with three stars already stored, the record stays at 3.
            Play.scene.blockMgr.CalculateCrashedScore(10, Vector3.zero);
        }
        Play.scene.blockMgr.Deal2FinishedGame();
        Assert.True(Play.ui.IsPanelOnTop<StapassPanel>(false));
        Assert.Equal(stars, DataRecord.GetStageStarsByIndex(1));
        Assert.Equal(2, DataRecord.UnlockStageCount);
    }

    [Fact]
    public void AfterRepeatedFailsOnTheFurthestStageNewLinesComeEased()
    {
        Play.Start();
        DataRecord.UnlockStageCount = 2;
        for (int i = 0; i < 7; i++)
        {
            // Seven recorded fails on the furthest unlocked stage turn on easing for its next
            // rows.
            DataSingleton.Instance.Deal2RepeatCheckForFailed(2);
        }
        Host.Click("Button_play");
        Host.Click("Button_stage2");
        Assert.True(Play.Shoot(1080, 1500));
        // 第 3 行配置 13,15,13,14,13 降低 25% 后向上取整
        foreach (string block in new[] { "5:10@-3,4", "1:12@-1,4", "1:10@0,4", "1:11@1,4", "6:10@3,4" })
        {
            // 13 × 0.75 = 9.75 → 10, 15 → 11.25 → 12, 14 → 10.5 → 11; the same row without easing
            // is checked in TurnTests.
            Assert.Contains(block, Play.Board());
        }
    }
}
