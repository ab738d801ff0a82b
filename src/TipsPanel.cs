/*
 * A generic dialog configured by a TipsPanelArgs passed as the first Open argument: a title,
 * content and up to two buttons with labels and actions. DoStart binds Button_tip1 and Button_tip2
 * and records their authored positions and sizes. Each Open restores that layout, hides unused
 * buttons and, for a single button, centres it horizontally with cen_btn_size. A click plays the
 * sound, closes the panel through GameUIManager and runs the matching action in the close
 * callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 提示面板的参数：标题、内容、按钮文字和对应的回调
/// </summary>
public class TipsPanelArgs
{
    public string title;
    public string content;
    /// <summary>
    /// Its length sets how many buttons show, capped at two, so any label after the second is
    /// ignored.
    /// </summary>
    public string[] buttonTexts;
    /// <summary>
    /// This may be null or shorter than buttonTexts; a button with no matching entry just closes
    /// the panel.
    /// </summary>
    public Action[] buttonActions;
    /// <summary>
    /// 只有一个按钮时，居中按钮的大小
    /// </summary>
    public Vector2 cen_btn_size = new Vector2(400, 140);

    public TipsPanelArgs(string title, string content, string[] buttonTexts, Action[] buttonActions)
    {
        this.title = title;
        this.content = content;
        this.buttonTexts = buttonTexts;
        this.buttonActions = buttonActions;
    }
}

/// <summary>
/// 通用提示面板：一个按钮时居中，两个按钮左右排列；点击后关闭面板并执行对应回调
/// </summary>
public class TipsPanel : CPanel
{
    #region 变量
    Text _text_title;
    Text _text_content;
    Button[] _buttons = new Button[2];
    /// <summary>
    /// 按钮在视图中的位置和大小（两个按钮时使用）
    /// </summary>
    Vector2[] _btnPositions = new Vector2[2];
    /// <summary>
    /// Sizes are captured together with the positions; both undo the single-button centring on the
    /// next Open.
    /// </summary>
    Vector2[] _btnSizes = new Vector2[2];
    /// <summary>
    /// Kept between opens, so an Open without arguments reuses the previous args.
    /// </summary>
    TipsPanelArgs _args;
    #endregion

    public TipsPanel() : base("tips_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        _text_title = GetComponentInNode<Text>("Text_title");
        _text_content = GetComponentInNode<Text>("Text_content");
        for (int i = 0; i < _buttons.Length; i++)
        {
            // A local copy, so each listener captures its own index.
            int index = i;
            _buttons[i] = GetComponentInNode<Button>("Button_tip" + (i + 1));
            _buttons[i].onClick.AddListener(() => OnClickButton(index));
            RectTransform rectTf = _buttons[i].GetComponent<RectTransform>();
            // These are read once in DoStart, before any Open changes them, so they hold the
            // layout authored in the prefab.
            _btnPositions[i] = rectTf.anchoredPosition;
            _btnSizes[i] = rectTf.sizeDelta;
        }
    }

    public override void Open(bool direct = false, params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            _args = args[0] as TipsPanelArgs;
        }
        _text_title.text = _args.title;
        _text_content.text = _args.content;
        // For example, one label gives count 1 and hides Button_tip2, while three labels give
        // count 2.
        int count = Mathf.Min(_args.buttonTexts.Length, _buttons.Length);
        for (int i = 0; i < _buttons.Length; i++)
        {
            _buttons[i].gameObject.SetActive(i < count);
            RectTransform rectTf = _buttons[i].GetComponent<RectTransform>();
            // Restoring first matters, or a button centred by an earlier single-button Open would
            // keep that layout when two buttons show.
            rectTf.anchoredPosition = _btnPositions[i];
            rectTf.sizeDelta = _btnSizes[i];
            if (i < count)
            {
                _buttons[i].GetComponentInChildren<Text>().text = _args.buttonTexts[i];
            }
        }
        // 单个按钮：居中并使用 cen_btn_size
        if (count == 1)
        {
            RectTransform rectTf = _buttons[0].GetComponent<RectTransform>();
            // Only x is reset to 0; the authored y stays.
            rectTf.anchoredPosition = new Vector2(0, _btnPositions[0].y);
            rectTf.sizeDelta = _args.cen_btn_size;
        }
        // The base Open runs only after the text and buttons are filled in.
        base.Open(direct, args);
    }

    #region 按钮事件
    void OnClickButton(int index)
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);
        // The action is null when there is no action list or it has no entry for this index.
        Action action = _args.buttonActions != null && index < _args.buttonActions.Length ? _args.buttonActions[index] : null;
        // The action runs inside the close callback, not at click time.
        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType(), false, (WPanel panel) =>
        {
            if (action != null)
            {
                action();
            }
        });
    }
    #endregion
}
