/// <summary>
/// Notice about video ads; the text is fixed in the view.
/// </summary>
public class ADTipsPanel : NoticePanel
{
    public ADTipsPanel() : base("adtips_panel")
    {
    }
}
