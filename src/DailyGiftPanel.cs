/// <summary>
/// Daily gift notice; the text is fixed in the view.
/// </summary>
public class DailyGiftPanel : NoticePanel
{
    public DailyGiftPanel() : base("dailygift_panel")
    {
    }
}
