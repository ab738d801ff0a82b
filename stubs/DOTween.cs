// Stand-in for the DOTween tweening library (not available here): the game imports its namespace and calls nothing.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
