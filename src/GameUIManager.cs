/*
 * Registers the game's nineteen panel logics in Initialize, after the base setup. PreLoadAllPanel
 * preloads each registered logic that is a WPanel and skips any that is not.
 */
using XFramework;

public class GameUIManager : WUIManager
{

    public override void Initialize()
    {
        base.Initialize();

        AddLogic<HomePanel>();
        AddLogic<GamePanel>();
        AddLogic<PausePanel>();
        AddLogic<RevivePanel>();
        AddLogic<StapassPanel>();
        AddLogic<StafailPanel>();
        AddLogic<RatePanel>();
        AddLogic<StarRatePanel>();
        AddLogic<ThankPanel>();
        AddLogic<ShopPanel>();
        AddLogic<ChallengePanel>();
        AddLogic<TipsPanel>();
        AddLogic<Celebration_panel>();
        AddLogic<ErrorTipPanel>();
        AddLogic<ADTipsPanel>();
        AddLogic<GiftTipsPanel>();
        AddLogic<DailyGiftPanel>();
        AddLogic<PropTipsPanel>();
        AddLogic<OverPanel>();
    }

    public void PreLoadAllPanel()
    {
        // This walks the base _logicDict, so only logics already registered when it is called get
        // preloaded.
        foreach (var logic in _logicDict.Values)
        {
            WPanel panel = logic as WPanel;
            if (panel != null)
            {
                panel.PreLoad(null);
            }
        }
    }
}
