/// <summary>
/// Error notice; the text is fixed in the view.
/// </summary>
public class ErrorTipPanel : NoticePanel
{
    public ErrorTipPanel() : base("errortip_panel")
    {
    }
}
