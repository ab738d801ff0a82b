/*
 * Places a recommended-game button at a marker inside a panel; it stays hidden until a type is
 * shown. ShowOtherGameIcon sets the sprite and remembers the type, ShowIcon and HideIcon toggle
 * visibility, and a click opens the URL from the SDK's online parameters that matches the panel
 * kind.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 推荐图标：放在面板的 IconPosition 处，点击打开在线参数里的引导地址
/// </summary>
public class ItemIconComponent : WPoolUIComponent
{
    #region 变量
    private Button _button_icon;
    private IconType _iconType;
    /// <summary>
    /// 当前展示的图标类型，-1 表示不展示
    /// </summary>
    private int _showType = -1;
    #endregion

    public ItemIconComponent(RectTransform panel, RectTransform position, IconType iconType)
        : base("item_icon_component", panel)
    {
        _iconType = iconType;
        // Copies the marker's world position so the icon sits on top of it.
        rectTf.position = position.position;
        _button_icon = GetComponentInNode<Button>("Button_icon");
        _button_icon.onClick.AddListener(OnClickIcon);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 展示该类型的图标（0:geticon 1:mygame），-1 不展示
    /// </summary>
    public void ShowOtherGameIcon(int type)
    {
        _showType = type;
        if (type >= 0)
        {
            // The sprite path comes from the type; for example, type 1 loads "Icon/other_game_1".
            _button_icon.GetComponent<Image>().sprite = Resources.Load<Sprite>("Icon/other_game_" + type);
        }
        ShowIcon();
    }

    public void ShowIcon()
    {
        // While _showType is -1, ShowIcon keeps the icon hidden.
        gameObject.SetActive(_showType >= 0);
    }

    public void HideIcon()
    {
        gameObject.SetActive(false);
    }

    public override void DoDestroy()
    {
        _button_icon.onClick.RemoveListener(OnClickIcon);
        base.DoDestroy();
    }

    void OnClickIcon()
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);
        // The home panel and the result panel read different keys from the same online parameter.
        string key = _iconType == IconType.homeIcon ? MagicSDKUtil.GUIDE_ICON_URL_HOME : MagicSDKUtil.GUIDE_ICON_URL_RESULT;
        string url = MagicSDKUtil.ParseUMengOnlineConfig(MagicSDKUtil.MagicGetOnlineParam(MagicSDKUtil.IN_APP_OPTS), key);
        // An empty or missing URL opens nothing.
        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
        }
    }
}
