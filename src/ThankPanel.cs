/// <summary>
/// Thanks the player after rating; the text is fixed in the view.
/// </summary>
public class ThankPanel : NoticePanel
{
    public ThankPanel() : base("thank_panel")
    {
    }
}
