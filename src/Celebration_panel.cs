/// <summary>
/// Congratulation notice; the text is fixed in the view.
/// </summary>
public class Celebration_panel : NoticePanel
{
    public Celebration_panel() : base("celebration_panel")
    {
    }
}
