/*
 * A panel with one close action: DoStart binds the node named Button_close to OnClose, and
 * OnPressBack sends the back key down the same path, which plays sound key 10003 and asks
 * GameUIManager to close the panel by its type.
 */
using UnityEngine.UI;

/// <summary>
/// 只有文字和关闭按钮的提示界面（文字写在界面里）；关闭按钮和返回键都关闭它
/// </summary>
public class NoticePanel : CPanel
{
    Button _button_close;

    public NoticePanel(string prefabName) : base(prefabName)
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
        // GetType() returns the runtime type, so a subclass such as ThankPanel passes its own type
        // here, not NoticePanel.
        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType());
    }
    #endregion
}
