/// <summary>
/// Explains a prop; the text is fixed in the view.
/// </summary>
public class PropTipsPanel : NoticePanel
{
    public PropTipsPanel() : base("proptips_panel")
    {
    }
}
