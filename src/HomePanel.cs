/*
 * Runs the home screen. Play closes this panel and opens ChallengePanel. Back asks the SDK to show
 * its exit prompt. A recommended icon is created lazily when the SDK reports a non-negative icon
 * type, is hidden on Close and is destroyed along with the panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 首页：开始按钮进入关卡选择；返回键弹出退出询问；可展示推荐图标
/// </summary>
public class HomePanel : CPanel
{
    #region 变量
    Button _button_play;
    /// <summary>
    /// 推荐图标的位置
    /// </summary>
    RectTransform _icon_position;
    ItemIconComponent _itemIcon;
    #endregion

    public HomePanel() : base("home_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        _button_play = GetComponentInNode<Button>("Button_play");
        _icon_position = GetComponentInNode<RectTransform>("IconPosition");
        _button_play.onClick.AddListener(OnPlay);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        // A negative type means no icon, so an existing icon keeps its previous state.
        int iconType = MagicSDKUtil.GetInfo2HomeIcon();
        if (iconType >= 0)
        {
            // A new icon is made only when none exists or the previous one was destroyed.
            if (_itemIcon == null || _itemIcon.isDestroyed)
            {
                _itemIcon = new ItemIconComponent(GetComponentInNode<RectTransform>(prefabName), _icon_position, IconType.homeIcon);
            }
            _itemIcon.ShowOtherGameIcon(iconType);
        }
        base.Open(direct, args);
    }

    public override void Close(bool direct = false)
    {
        HideIcon();
        base.Close(direct);
    }

    public override void DoDestroy()
    {
        if (_itemIcon != null && !_itemIcon.isDestroyed)
        {
            _itemIcon.DoDestroy();
        }
        base.DoDestroy();
    }

    #region 按钮事件
    /// <summary>
    /// 返回键：询问是否退出游戏
    /// </summary>
    protected override void OnPressBack()
    {
        base.OnPressBack();
        MagicSDKUtil.MagicShowExit();
    }

    void OnPlay()
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);
        // ChallengePanel is opened from the close callback, so it appears only after this panel
        // has finished closing.
        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType(), false, (WPanel panel) =>
        {
            WEntry.instance.GetManager<GameUIManager>().OpenPanel<ChallengePanel>();
        });
    }
    #endregion

    /// <summary>
    /// 展示推荐图标
    /// </summary>
    public void ShowIcon()
    {
        // Checks the SDK again, so an icon is shown only while the SDK still reports one.
        if (MagicSDKUtil.GetInfo2HomeIcon() >= 0 && _itemIcon != null && !_itemIcon.isDestroyed)
        {
            _itemIcon.ShowIcon();
        }
    }

    /// <summary>
    /// 隐藏推荐图标
    /// </summary>
    public void HideIcon()
    {
        if (_itemIcon != null && !_itemIcon.isDestroyed)
        {
            _itemIcon.HideIcon();
        }
    }
}
