using UnityEngine.UI;

/// <summary>
/// Thanks the player after rating; the text is fixed in the view.
/// </summary>
public class ThankPanel : CPanel
{
    Button _button_close;

    public ThankPanel() : base("thank_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        _button_close = GetComponentInNode<Button>("Button_close");
        _button_close.onClick.AddListener(OnClose);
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
