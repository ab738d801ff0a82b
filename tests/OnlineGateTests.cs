/*
 * These tests check how online parameters gate the ads, the banner and the rate board, and one
 * Adjust event. They also check coin spending. The parameters sit in online_params.txt as
 * tab-separated key and value lines, each value made of {key=value} groups. SDK calls are seen
 * only as "[MagicSdk] ..." lines captured by Play.Printed. Every Params call rewrites the whole
 * file, so the last call alone decides the values.
 */
using System.IO;
using UnityEngine;
using XFramework;
using Xunit;

public class OnlineGateTests
{
    /// <summary>
    /// Both keys are written each time. An omitted appOpts therefore empties in_app_opts rather
    /// than leaving the older value.
    /// </summary>
    private static void Params(string adOpts, string appOpts = "")
    {
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "online_params.txt"), "in_app_ad_opts\t" + adOpts + "\nin_app_opts\t" + appOpts + "\n");
    }

    [Fact]
    public void OnlineConfigGroupsAreReadByKey_SpacesIgnored_AndOnlyTheFirstEqualsSplits()
    {
        // Spaces around the key and value are dropped, so "rate_pop = 3" reads as "3". The
        // rate_pop lookup is not fooled by the longer key rate_pop_type.
        Assert.Equal("1", MagicSDKUtil.ParseUMengOnlineConfig("{rate_pop = 3}{rate_pop_type=1}", "rate_pop_type"));
        Assert.Equal("3", MagicSDKUtil.ParseUMengOnlineConfig("{rate_pop = 3}{rate_pop_type=1}", "rate_pop"));
        // Text before the first brace is skipped. Only the first '=' splits, so the value keeps
        // "b=c".
        Assert.Equal("b=c", MagicSDKUtil.ParseUMengOnlineConfig("x{a=b=c}", "a"));
        // A group with no closing brace yields an empty string, as does an empty config.
        Assert.Equal("", MagicSDKUtil.ParseUMengOnlineConfig("{a=1}{b=2", "b"));
        Assert.Equal("", MagicSDKUtil.ParseUMengOnlineConfig("", "a"));
    }

    [Fact]
    public void AnInterstitialWaitsForItsStartThenShowsEveryNthPlay()
    {
        Play.Start();
        Params("{interstitial_start=2}{ad_interstitial=2}");
        // With start 2 and interval 2, count 1 shows nothing, count 2 shows with argument 0, and
        // count 3 shows nothing.
        Assert.DoesNotContain("ShowInterstitial", Play.Printed(() => MagicSDKUtil.ShowInterstialAD(1, false)));
        Assert.Contains("[MagicSdk] ShowInterstitial(0)", Play.Printed(() => MagicSDKUtil.ShowInterstialAD(2, false)));
        Assert.DoesNotContain("ShowInterstitial", Play.Printed(() => MagicSDKUtil.ShowInterstialAD(3, false)));
        Params("{interstitial_start=0}{ad_interstitial=1}");
        // With the same count 5, an ad appears only when the second argument is true.
        Assert.DoesNotContain("ShowInterstitial", Play.Printed(() => MagicSDKUtil.ShowInterstialAD(5, false)));
        Assert.Contains("ShowInterstitial", Play.Printed(() => MagicSDKUtil.ShowInterstialAD(5, true)));
        Params("{ad_interstitial=0}");
        // An interval of 0 blocks the ad even when the second argument is true.
        Assert.DoesNotContain("ShowInterstitial", Play.Printed(() => MagicSDKUtil.ShowInterstialAD(4, true)));
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        // Under de-DE a culture-sensitive parse would not read "2.5" as two and a half. Count 3
        // must still show, both for ad_interstitial and for the key-taking overload with ad_stage.
        // The finally block restores the culture so later tests are unaffected.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            Params("{ad_interstitial=2.5}{ad_stage=2.5}");
            Assert.Contains("ShowInterstitial", Play.Printed(() => MagicSDKUtil.ShowInterstialAD(3, true)));
            Assert.Contains("ShowInterstitial", Play.Printed(() => MagicSDKUtil.ShowInterstialAD("ad_stage", 3, true)));
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void TheBannerModeHidesShowsOrShowsOnlyForRatedPlayers()
    {
        Play.Start();
        Params("{banner_start=1}{ad_banner=0}");
        // Mode 0 hides the banner once the count reaches banner_start. Count 0 is below the start,
        // so the SDK is not called at all.
        Assert.Contains("[MagicSdk] HideBanner", Play.Printed(() => MagicSDKUtil.ShowBannerAD(1, false)));
        Assert.DoesNotContain("[MagicSdk]", Play.Printed(() => MagicSDKUtil.ShowBannerAD(0, false)));
        Params("{ad_banner=2}");
        // In mode 2 the banner is shown only when the second argument is true, and otherwise
        // nothing is printed.
        Assert.DoesNotContain("[MagicSdk]", Play.Printed(() => MagicSDKUtil.ShowBannerAD(1, false)));
        Assert.Contains("[MagicSdk] ShowBanner", Play.Printed(() => MagicSDKUtil.ShowBannerAD(1, true)));
    }

    [Fact]
    public void TheRateBoardAppearsOnceThePlayCountReachesRatePop_AsTheFiveStarPanelForType1()
    {
        Play.Start();
        bool fiveStars;
        Params("", "{rate_pop=2}{rate_pop_type=1}");
        // With rate_pop 2, count 1 gives false and count 2 gives true. rate_pop_type 1 sets
        // fiveStars, and a true second argument gives false.
        Assert.False(MagicSDKUtil.ShowRateBoard(1, false, out fiveStars));
        Assert.True(MagicSDKUtil.ShowRateBoard(2, false, out fiveStars));
        Assert.True(fiveStars);
        Assert.False(MagicSDKUtil.ShowRateBoard(2, true, out fiveStars));
        Params("", "{rate_pop=2}{rate_pop_type=0}");
        Assert.True(MagicSDKUtil.ShowRateBoard(3, false, out fiveStars));
        Assert.False(fiveStars);
        // When rate_pop_type is missing, the board still appears, but fiveStars stays false.
        Params("", "{rate_pop=2}");
        Assert.True(MagicSDKUtil.ShowRateBoard(2, false, out fiveStars));
        Assert.False(fiveStars);
    }

    [Fact]
    public void ACoinSpendBeyondTheBalanceIsRefusedAndSpendsNothing()
    {
        Play.Start();
        // The starting balance is 500. Asking for 501 is refused and leaves 500. Exactly 500 is
        // allowed and leaves 0.
        Assert.False(DataSingleton.Instance.CostCoins(501));
        Assert.Equal(500, DataSingleton.Instance.GameCoin);
        Assert.True(DataSingleton.Instance.CostCoins(500));
        Assert.Equal(0, DataSingleton.Instance.GameCoin);
    }

    [Fact]
    public void AnAdjustEventIsReportedOnceADayWhenItsTurnsAndTimeAreReached()
    {
        // The first shot reports nothing and the second reports ev_a. Calling calculateDayPlayTime
        // afterwards reports no further Adjust event, ev_b included.
        Play.StartStage(1, "in_app_adjust_opts\t{event_ids=ev_a,ev_b}{event1_opts=0,2}{event2_opts=99999,1}\n");
        Assert.DoesNotContain("AdjustEvent", Play.Printed(() => Play.Shoot(540, 1500)));
        Assert.Contains("[MagicSdk] AdjustEvent(ev_a)", Play.Printed(() => Play.Shoot(540, 1500)));
        Assert.DoesNotContain("AdjustEvent", Play.Printed(() => XSingleton<AdjustSdk>.Instance.calculateDayPlayTime()));
    }
}
