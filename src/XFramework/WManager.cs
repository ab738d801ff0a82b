/// <summary>
/// 管理器基类：WEntry 首次获取时创建并 Initialize
/// </summary>
public class WManager : WLogic
{
    public virtual void Initialize()
    {
    }
}
