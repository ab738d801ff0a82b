/*
 * A two-button rating prompt whose buttons are bound in DoStart. The rate button sets
 * DataRecord.IsRate, opens the store page through MagicSDKUtil and closes the panel. The later
 * button and the back key only play the sound and close it. Closing goes through GameUIManager by
 * the panel's runtime type.
 */
using UnityEngine.UI;

/// <summary>
/// Plain rating prompt: rate now counts as five stars and opens the store page; later closes.
/// </summary>
public class RatePanel : CPanel
{
    Button _button_rate;
    Button _button_later;

    public RatePanel() : base("rate_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        _button_rate = GetComponentInNode<Button>("Button_rate");
        _button_later = GetComponentInNode<Button>("Button_later");
        _button_rate.onClick.AddListener(OnRate);
        _button_later.onClick.AddListener(OnLater);
    }

    #region 按钮事件
    /// <summary>
    /// 返回键同稍后按钮
    /// </summary>
    protected override void OnPressBack()
    {
        base.OnPressBack();
        OnLater();
    }

    void OnRate()
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);
        // The flag is set as soon as the button is pressed, before the store page opens, whatever
        // the player does there.
        DataRecord.IsRate = true;
        MagicSDKUtil.OpenAppStoreURL();
        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType());
    }

    void OnLater()
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);
        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType());
    }
    #endregion
}
