/*
 * A star rating dialog. The buttons Button_star1 to Button_star5 set how many stars are lit, and
 * submit sets DataRecord.IsRate. Submit then opens the store page for five stars or an email for
 * fewer. It closes the panel through GameUIManager and opens ThankPanel in the close callback.
 * Each Open resets the selection to five stars, and the back key closes the panel without rating.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Five-star rating: five stars open the store page, fewer open a mail to us; then ThankPanel.
/// </summary>
public class StarRatePanel : CPanel
{
    /// <summary>
    /// Index i holds the button for i + 1 stars.
    /// </summary>
    Button[] _button_stars = new Button[5];
    Button _button_submit;
    /// <summary>
    /// 选中的星数，每次打开为5
    /// </summary>
    int _starCount = 5;

    public StarRatePanel() : base("starrate_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        for (int i = 0; i < _button_stars.Length; i++)
        {
            // This is a per-iteration copy, so each lambda captures its own value from 1 to 5
            // rather than the shared loop variable.
            int count = i + 1;
            _button_stars[i] = GetComponentInNode<Button>("Button_star" + count);
            _button_stars[i].onClick.AddListener(() => OnStar(count));
        }
        _button_submit = GetComponentInNode<Button>("Button_submit");
        _button_submit.onClick.AddListener(OnSubmit);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
        Deal2ShowStars(5);
    }

    /// <summary>
    /// 点亮前count颗星
    /// </summary>
    void Deal2ShowStars(int count)
    {
        _starCount = count;
        for (int i = 0; i < _button_stars.Length; i++)
        {
            // For example, count 3 gives alpha 1 to indices 0 to 2 and alpha 0.3 to indices 3 and
            // 4.
            _button_stars[i].GetComponent<Image>().color = new Color(1f, 1f, 1f, i < count ? 1f : 0.3f);
        }
    }

    #region 按钮事件
    /// <summary>
    /// 返回键关闭，不评分
    /// </summary>
    protected override void OnPressBack()
    {
        base.OnPressBack();
        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType());
    }

    void OnStar(int count)
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);
        Deal2ShowStars(count);
    }

    void OnSubmit()
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);
        DataRecord.IsRate = true;
        // Counts only run from 1 to 5 here, so only 1 to 4 take the email path.
        if (_starCount >= 5)
        {
            MagicSDKUtil.OpenAppStoreURL();
        }
        else
        {
            MagicSDKUtil.SendEmailToUS();
        }
        // ThankPanel is opened from the close callback rather than straight after submit.
        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType(), false, (WPanel panel) =>
        {
            WEntry.instance.GetManager<GameUIManager>().OpenPanel<ThankPanel>();
        });
    }
    #endregion
}
