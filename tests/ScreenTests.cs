/*
 * Drives the game's screens end to end through the Play and Host helpers. Each test starts the
 * game or a stage, clicks nodes by name and presses back. It then checks which panel is on top,
 * the text a node shows, what was printed, and what DataRecord and DataSingleton hold. Host.Click
 * returns false when the named button cannot be clicked, so several asserts use that to prove a
 * button is absent. Coins, unlocked stages, Time.timeScale and saved volumes outlive a single
 * screen, so the order of steps inside each test matters.
 */
using System;
using UnityEngine;
using Xunit;

public class ScreenTests
{
    /// <summary>
    /// Launch parameters with the guide and result icon switches on; tests remove a brace group to
    /// switch one off.
    /// </summary>
    private const string ICON_PARAMS = "in_app_opts\t{guide_icon_swt=1}{guide_icon_type=0}{result_icon_swt=1}{guide_icon_url_home=http://127.0.0.1:1/home}\n";


    [Fact]
    public void TheGameScreenShowsWhatTheSceneReports_WarnsOfABlockOnTheBottomRow_AndPauseKeepsTheGameSpeed()
    {
        Play.StartStage(1);
        // Stage 1 opens with five balls and 500 coins, and the coin label follows OnAddNewCoins at
        // once: 500 + 10 = 510.
        Assert.Equal("x5", TurnTests.ShownText("Text_ballcount"));
        Assert.Equal("500", TurnTests.ShownText("Text_coins"));
        Play.scene.OnAddNewCoins(10);
        Assert.Equal("510", TurnTests.ShownText("Text_coins"));
        Assert.True(Play.Shoot(540, 1500));
        // One shot on stage 1 kills a block for 10 points and picks up a prop that adds a ball, so
        // x5 becomes x6.
        Assert.Equal("10", TurnTests.ShownText("Text_score"));
        Assert.Equal("x6", TurnTests.ShownText("Text_ballcount"));
        // Setting the speed to 2 first proves pause keeps the scale: pause drops it to 0 and back
        // returns 2, not 1.
        Time.timeScale = 2f;
        Assert.True(Host.Click("Button_pause"));
        Assert.True(Play.ui.IsPanelOnTop<PausePanel>(false));
        Assert.Equal(0f, Time.timeScale);
        Host.Back();
        Assert.True(Play.ui.IsPanelOnTop<GamePanel>(false));
        Assert.Equal(2f, Time.timeScale);

        Play.StartStage(2);
        Play.scene.HitAllBlock(0, true);
        Host.Wait(0.5f);
        // After HitAllBlock(0, true) and the half-second wait, no warning is shown.
        Assert.DoesNotContain("Image_warning", Host.Show());
        Play.StartStage(2);
        Assert.True(Play.Shoot(540, 1500));
        // A fresh stage 2 after one turn brings a block to the bottom row, which shows the Danger!
        // warning.
        Assert.Contains("Image_warning/Text | Danger!", Host.Show());
    }

    [Fact]
    public void PauseTogglesSoundAndMusic_RestartsTheStage_AndGoesBackToTheStageList()
    {
        Play.StartStage(1);
        var start = Play.Board();
        Assert.True(Play.Shoot(540, 1500));
        Host.Click("Button_pause");
        Host.Click("Button_sound_pause");
        Host.Click("Button_music_pause");
        // Both toggles mute: the audio manager's effect volume goes to 0 and the music volume is
        // saved as 0 in PlayerPrefs.
        Assert.Equal(0f, WEntry.instance.GetManager<WAudioManager>().effect_volume);
        Assert.Equal(0f, PlayerPrefs.GetFloat("music_volume", 1f));
        // With sound muted the restart prints no audio line; restart also restores the opening
        // board and resets the score to 0.
        Assert.DoesNotContain("[audio]", Play.Printed(() => Host.Click("Button_restart_pause")));
        Assert.Equal(start, Play.Board());
        Assert.Equal(0, Play.scene.blockMgr.presentScore);
        Host.Click("Button_pause");
        Host.Click("Button_home_pause");
        Assert.True(Play.ui.IsPanelOnTop<ChallengePanel>(false));
        // Going home from pause ends the stage, leaving the block manager destroyed.
        Assert.True(Play.scene.blockMgr.isDestroyed);
    }

    [Fact]
    public void FailedStageNextBuysTheLockedStageForACentury_AndDoesNothingWhenCoinsAreShort()
    {
        Play.StartStage(2);
        Play.scene.Deal2OverGame();
        Assert.True(Play.ui.IsPanelOnTop<StafailPanel>(false));
        // Buying the next locked stage costs 100 coins, so 50 is refused and leaves the fail
        // screen up with coins unchanged.
        DataSingleton.Instance.GameCoin = 50;
        Assert.True(Host.Click("Button_next_over"));
        Assert.True(Play.ui.IsPanelOnTop<StafailPanel>(false));
        Assert.Equal(50, DataSingleton.Instance.GameCoin);
        DataSingleton.Instance.GameCoin = 150;
        Assert.True(Host.Click("Button_next_over"));
        // 150 - 100 = 50, the unlock count rises to 3 and stage 3 starts.
        Assert.Equal(50, DataSingleton.Instance.GameCoin);
        Assert.Equal(3, DataRecord.UnlockStageCount);
        Assert.True(Play.ui.IsPanelOnTop<GamePanel>(false));
        // Stage keys in these tests are 1000 plus the stage number, so 1003 is stage 3.
        Assert.Equal(1003, Play.scene.blockMgr.key);
        Play.scene.Deal2OverGame();
        Host.Click("Button_rate_over");
        Assert.True(Play.ui.IsPanelOnTop<RatePanel>(false));
        Host.Back();
        Host.Click("Button_openshop");
        Assert.True(Play.ui.IsPanelOnTop<ShopPanel>(false));
        Host.Back();
        // Replay restarts the same stage, keeping key 1003.
        Host.Click("Button_replay_over");
        Assert.True(Play.ui.IsPanelOnTop<GamePanel>(false));
        Assert.Equal(1003, Play.scene.blockMgr.key);
        Play.scene.Deal2OverGame();
        Host.Click("Button_home_over");
        Assert.True(Play.ui.IsPanelOnTop<ChallengePanel>(false));
    }

    [Fact]
    public void PassedStageReplaysOnce_AndNextStartsTheFollowingStage()
    {
        Play.StartStage(1);
        Play.scene.blockMgr.Deal2FinishedGame();
        Host.Wait(2f);
        // PlayStageTrack counts stage starts, so one replay click must add exactly one.
        int played = DataRecord.PlayStageTrack;
        Host.Click("Button_replay_over");
        Assert.Equal(played + 1, DataRecord.PlayStageTrack);
        Play.scene.blockMgr.Deal2FinishedGame();
        Host.Wait(2f);
        // Next from a passed stage 1 starts stage 2, key 1002.
        Host.Click("Button_next_over");
        Assert.True(Play.ui.IsPanelOnTop<GamePanel>(false));
        Assert.Equal(1002, Play.scene.blockMgr.key);
    }

    [Fact]
    public void HomeShowsTheGuideIconThatOpensItsAddress_AndBackAsksToExit()
    {
        // Removing the result icon switch leaves only the home guide icon, whose click prints the
        // configured home address.
        Play.Start(ICON_PARAMS.Replace("{result_icon_swt=1}", ""));
        Assert.Contains("OpenURL: http://127.0.0.1:1/home", Play.Printed(() => Assert.True(Host.Click("Button_icon"))));
        Play.ui.GetPanel<HomePanel>().HideIcon();
        // After HideIcon the button can no longer be clicked.
        Assert.False(Host.Click("Button_icon"));
        // Back on the home screen asks the SDK to show its exit prompt.
        Assert.Contains("[MagicSdk] ShowExit", Play.Printed(() => Host.Back()));

        Play.Start();
        // Without launch parameters no icon is needed, so the button is absent.
        Assert.False(DataSingleton.Instance.IsNeed2ShowIcon());
        Assert.False(Host.Click("Button_icon"));
    }

    [Fact]
    public void LeavingAStageOpensTheListAtIt_ThePickedStageStartsAfresh_AndBackGoesHome()
    {
        Play.StartStage(1);
        var start = Play.Board();
        Assert.True(Play.Shoot(540, 1500));
        Host.Click("Button_pause");
        Host.Click("Button_home_pause");
        Assert.True(Play.ui.IsPanelOnTop<ChallengePanel>(false));
        // Leaving through pause clears stage 1's saved board, so picking it again starts from the
        // opening board.
        Assert.False(DataRecord.HasStageMessage(1001));
        Assert.True(Host.Click("Button_stage1"));
        Assert.Equal(start, Play.Board());
        Host.Click("Button_pause");
        Host.Click("Button_home_pause");
        // Back from the stage list returns to home.
        Host.Click("Button_back");
        Assert.True(Play.ui.IsPanelOnTop<HomePanel>(false));
    }

    [Fact]
    public void RatingFiveStarsGoesToTheStore_FewerToTheMail_AndEitherCountsAsRated()
    {
        Play.Start();
        Play.ui.OpenPanel<RatePanel>();
        // The plain rate button opens the store page and marks the game as rated.
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=", Play.Printed(() => Host.Click("Button_rate")));
        Assert.True(DataRecord.IsRate);

        Play.Start();
        Play.ui.OpenPanel<StarRatePanel>();
        Host.Click("Button_star2");
        // Two stars submit to mail instead of the store, yet still set IsRate; five stars on the
        // same panel go to the store.
        Assert.Contains("OpenURL: mailto:", Play.Printed(() => Host.Click("Button_submit")));
        Assert.True(DataRecord.IsRate);
        Play.ui.OpenPanel<StarRatePanel>();
        Host.Click("Button_star5");
        Assert.Contains("details?id=", Play.Printed(() => Host.Click("Button_submit")));
    }

    [Fact]
    public void TipsShowTheirArgs_ASingleButtonIsCentredAtItsSize_AndRunsItsAction()
    {
        Play.Start();
        int chosen = 0;
        TipsPanelArgs args = new TipsPanelArgs("Title", "Content", new string[] { "OK" }, new Action[] { () => chosen++ });
        // A centre size is given, so the single button takes exactly that size and sits at x = 0.
        args.cen_btn_size = new Vector2(400, 95);
        Play.ui.OpenPanel<TipsPanel>(false, null, args);
        Assert.Equal("Content", TurnTests.ShownText("Text_content"));
        RectTransform button = Play.ui.GetPanel<TipsPanel>().GetComponentInNode<RectTransform>("Button_tip1");
        Assert.Equal(new Vector2(400, 95), button.sizeDelta);
        Assert.Equal(0f, button.anchoredPosition.x);
        // Only one label was passed, so no second button is clickable; the first runs its action
        // once and closes the panel.
        Assert.False(Host.Click("Button_tip2"));
        Assert.True(Host.Click("Button_tip1"));
        Assert.Equal(1, chosen);
        Assert.False(Play.ui.IsPanelOnTop<TipsPanel>(false));
    }

    [Fact]
    public void TheEndOfRunScreenIsRegisteredAndItsButtonsWork()
    {
        Play.StartStage(1, ICON_PARAMS);
        Play.ui.OpenPanel<OverPanel>();
        Assert.True(Play.ui.IsPanelOnTop<OverPanel>(false));
        // With the result icon switched on, opening the end-of-run screen counts one icon show.
        Assert.Equal(1, DataRecord.ShowIconTrack);
        Assert.True(Host.Click("Button_replay_over"));
        Assert.True(Play.ui.IsPanelOnTop<GamePanel>(false));
        Play.ui.OpenPanel<OverPanel>();
        // Back from the end-of-run screen goes to the stage list, not to the game.
        Host.Back();
        Assert.True(Play.ui.IsPanelOnTop<ChallengePanel>(false));
    }

    [Fact]
    public void TheOtherRegisteredScreensOpenAndCloseWithTheBackKey()
    {
        Play.Start();
        Play.ui.OpenPanel<Celebration_panel>();
        Play.ui.OpenPanel<ErrorTipPanel>();
        Play.ui.OpenPanel<ADTipsPanel>();
        Play.ui.OpenPanel<GiftTipsPanel>();
        Play.ui.OpenPanel<DailyGiftPanel>();
        Play.ui.OpenPanel<PropTipsPanel>();
        Play.ui.OpenPanel<ThankPanel>();
        // One Back per opened panel, seven in all, must unwind to home.
        for (int i = 0; i < 7; i++)
        {
            Host.Back();
        }
        Assert.True(Play.ui.IsPanelOnTop<HomePanel>(false));
    }

    [Fact]
    public void MainSceneEnteredThroughTheLoadingStatePlaysItsMusic()
    {
        Play.Start();
        bool loaded = false;
        // The loader gets the scene and level as arguments, moves on to GamingState, and reports
        // success through the callback.
        LoadingStateArgs args = new LoadingStateArgs(WEntry.instance.GetLogic<MainSceneLoader>(), new object[] { WEntry.instance.GetLogic<MainScene>(), EnumLevel.HomeLevel }, typeof(GamingState), null, ok => loaded = ok);
        // Entering the loading state completes within this call: the gaming music is printed, the
        // callback gets true, and MainScene becomes current.
        Assert.Contains("[audio] gaming_music", Play.Printed(() => WEntry.instance.gameMachine.Enter<WLoadingState>(args)));
        Assert.True(loaded);
        Assert.IsType<MainScene>(WEntry.instance.GetManager<GameSceneManager>().currentScene);
    }
}
