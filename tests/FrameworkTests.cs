/*
 * Each test boots the game afresh through Play.Start and then checks one piece of the framework.
 * The pieces are the GameUIManager panel stack, a panel's lifecycle order, WCallBackManager
 * callbacks timed in game time, the parsing of sheet data from WSheetDataPool, and language text
 * lookup. Time only moves through Host.Wait, so the delays are exact.
 */
using System.Collections.Generic;
using GameConfig;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
    /// <summary>
    /// Open and Close log before calling base, while the other hooks log after it. Because of that,
    /// the expected list shows Close ahead of Closed and Open ahead of Opened.
    /// </summary>
    private class RecordingPanel : ThankPanel
    {
        public List<string> log = new List<string>();
        public override void DoStart() { base.DoStart(); log.Add("DoStart"); }
        public override void UpdateLanguage(SystemLanguage currentLanguage) { base.UpdateLanguage(currentLanguage); log.Add("UpdateLanguage"); }
        public override void Open(bool direct = false, params object[] args) { log.Add("Open"); base.Open(direct, args); }
        protected override void Opened() { base.Opened(); log.Add("Opened"); }
        public override void Close(bool direct = false) { log.Add("Close"); base.Close(direct); }
        protected override void Closed() { base.Closed(); log.Add("Closed"); }
    }

    [Fact]
    public void OpenPanelsFormAStack_AndClosingTheTopUncoversTheOneBelow()
    {
        Play.Start();
        GameUIManager ui = Play.ui;
        // Right after start the home panel must already be the top of the stack.
        Assert.True(ui.IsPanelOnTop<HomePanel>(false));
        ui.OpenPanel<ChallengePanel>();
        ui.OpenPanel<ShopPanel>();
        Assert.True(ui.IsPanelOnTop<ShopPanel>(false));
        Assert.False(ui.IsPanelOnTop<ChallengePanel>(false));
        ui.ClosePanel<ShopPanel>();
        Assert.True(ui.IsPanelOnTop(ui.GetPanel<ChallengePanel>(), false));
        // HomePanel is opened while it already lies lower in the stack. It still ends up on top,
        // and closing it uncovers ChallengePanel rather than anything below Home.
        ui.OpenPanel<HomePanel>();
        Assert.True(ui.IsPanelOnTop<HomePanel>(false));
        ui.ClosePanel<HomePanel>();
        Assert.True(ui.IsPanelOnTop<ChallengePanel>(false));
        // A closed panel stays registered, but its game object is deactivated.
        Assert.False(ui.GetPanel<ShopPanel>().gameobject.activeSelf);
    }

    [Fact]
    public void ViewStartsOnce_ThenOpenedAndClosedRunInOrderWithTheirCallbacksAfter()
    {
        Play.Start();
        // AddLogic registers the test panel with the manager, so GetPanel and OpenPanel can find
        // it.
        Play.ui.AddLogic<RecordingPanel>();
        RecordingPanel panel = Play.ui.GetPanel<RecordingPanel>();
        Play.ui.OpenPanel<RecordingPanel>(false, p => panel.log.Add("onOpened"));
        Play.ui.ClosePanel<RecordingPanel>(false, p => panel.log.Add("onClosed"));
        Play.ui.OpenPanel<RecordingPanel>();
        // DoStart and UpdateLanguage appear once, although the panel opens twice. Each onOpened or
        // onClosed callback runs after the matching Opened or Closed hook.
        Assert.Equal(new[] { "DoStart", "UpdateLanguage", "Open", "Opened", "onOpened", "Close", "Closed", "onClosed", "Open", "Opened" }, panel.log);
    }

    [Fact]
    public void ACallBackRunsOnceAfterItsDelayInGameTime_AndNotOnceRemoved()
    {
        Play.Start();
        WCallBackManager callBacks = WEntry.instance.GetManager<WCallBackManager>();
        int fired = 0;
        int removedFired = 0;
        object[] got = null;
        // The trailing 7 is handed back to the callback as args[0]. A real key is never 0.
        uint key = callBacks.AddCallBack(0.5f, args => { fired++; got = args; }, 7);
        uint removed = callBacks.AddCallBack(0.5f, args => removedFired++);
        Assert.NotEqual(0u, key);
        callBacks.RemoveCallBack(removed);
        // Removing key 0 or an unknown key must be tolerated without effect.
        callBacks.RemoveCallBack(0);
        callBacks.RemoveCallBack(987654);
        // At 0.4 s the 0.5 s callback has not run. The next 0.2 s brings the time to 0.6 s, so it
        // runs exactly once.
        Host.Wait(0.4f);
        Assert.Equal(0, fired);
        Host.Wait(0.2f);
        Assert.Equal(1, fired);
        Assert.Equal(7, got[0]);
        Host.Wait(1f);
        Assert.Equal(1, fired);
        Assert.Equal(0, removedFired);
    }

    [Fact]
    public void SheetCellsKeepTheirLineBreaks_VectorsParse_AndAnUnknownKeyIsNull()
    {
        Play.Start();
        WSheetDataPool pool = WEntry.instance.GetLogic<WSheetDataPool>();
        LevelInfoRowData row = pool.GetSheet<LevelInfoSheetData>().GetRowData(1001);
        // A typeConfig cell keeps its newlines, and each line is one board row of comma-separated
        // types.
        string[] lines = row.typeConfig.Split('\n');
        Assert.Equal(row.maxRows, lines.Length);
        Assert.Equal("0,0,1,0,1,0,0", lines[0]);
        // An id that the sheet lacks gives null, not an exception.
        Assert.Null(pool.GetSheet<LevelInfoSheetData>().GetRowData(999));
        Assert.Equal(new Vector2(1, 1), pool.GetSheet<SceneSheetData>().GetRowData(10001).blockSize);
    }

    [Fact]
    public void LanguageTextFollowsTheLanguage_AndOthersFallBackToEnglish()
    {
        Play.Start();
        Assert.Equal("暂停", WTools.GetLanguageText(103001, SystemLanguage.Chinese));
        Assert.Equal("Pause", WTools.GetLanguageText(103001, SystemLanguage.French));
        // Without a language argument the English text comes back here.
        Assert.Equal("Pause", WTools.GetLanguageText(103001));
    }
}
