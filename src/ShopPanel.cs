using UnityEngine.UI;

/// <summary>
/// Shop opened from the result screens; kept plain: shows the coins and closes.
/// </summary>
public class ShopPanel : NoticePanel
{
    Text _text_coins;

    public ShopPanel() : base("shop_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        _text_coins = GetComponentInNode<Text>("Text_coins");
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
        _text_coins.text = DataSingleton.Instance.GameCoin.ToString();
    }
}
