using UnityEngine.UI;

/// <summary>
/// Notice about video ads; the text is fixed in the view.
/// </summary>
public class ADTipsPanel : CPanel
{
    Button _button_close;

    public ADTipsPanel() : base("adtips_panel")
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
