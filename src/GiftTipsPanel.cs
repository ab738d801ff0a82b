/// <summary>
/// Gift notice; the text is fixed in the view.
/// </summary>
public class GiftTipsPanel : NoticePanel
{
    public GiftTipsPanel() : base("gifttips_panel")
    {
    }
}
