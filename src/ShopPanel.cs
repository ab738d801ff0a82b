using UnityEngine.UI;

/// <summary>
/// Shop opened from the result screens; kept plain: shows the coins and closes.
/// </summary>
public class ShopPanel : CPanel
{
    Button _button_close;
    Text _text_coins;

    public ShopPanel() : base("shop_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        _text_coins = GetComponentInNode<Text>("Text_coins");
        _button_close = GetComponentInNode<Button>("Button_close");
        _button_close.onClick.AddListener(OnClose);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
        _text_coins.text = DataSingleton.Instance.GameCoin.ToString();
    }

    #region 按钮事件
    /// <summary>
    /// 返回键同关闭按钮
    /// </summary>
    protected override void OnPressBack()
    {
        base.OnPressBack();
        OnClose();
    }

    void OnClose()
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);
        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType());
    }
    #endregion
}
