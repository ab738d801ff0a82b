/*
 * Short-lived pooled UI label that shows a coin change as "-cost" or "+cost" beside a target
 * RectTransform, plays its text animation and destroys itself once its WTimer(2) expires.
 */
using UnityEngine.UI;
using UnityEngine;

public class CostCoinsComponent : WPoolUIComponent
{
    private Image _img_coin;
    private Text _text_cost;
    private WTimer _timer;
    public CostCoinsComponent(int cost,RectTransform parentRectTf,bool isRemove = true)
        : base("costcoins_component", parentRectTf.parent)
    {
        // The label is parented to the target's parent but moved to the target's position, so it
        // overlays the target as a sibling.
        rectTf.position = parentRectTf.position;
        _text_cost = this.GetComponentInNode<Text>("costcoins");
        _text_cost.GetComponent<Animation>().Play();
        _img_coin = this.GetComponentInNode<Image>("Image");
        if (isRemove)
        {
            _text_cost.text = "-" + cost;
        }
        else
        {
            _text_cost.text= "+" + cost;
        }
        _timer = new WTimer(2);
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        if (_timer != null && _timer.IsExpired())
        {
            DoDestroy();
        }
    }

    public override void DoDestroy()
    {
        // The timer is nulled first so DoUpdate cannot trigger a second destroy. Alpha is then
        // reset to 1 on both the text and the icon.
        _timer = null;
        Color color = _text_cost.color;
        color.a = 1;
        _text_cost.color = color;

        color = _img_coin.color;
        color.a = 1;
        _img_coin.color = color;
        base.DoDestroy();
    }
}
