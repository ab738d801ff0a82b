/// <summary>
/// 逻辑基类：每帧由持有者驱动
/// </summary>
public class WLogic
{
    #region 变量属性
    /// <summary>
    /// Protected so a subclass such as WPoolUIComponent can read it before base.DoDestroy sets it,
    /// and skip a second recycle.
    /// </summary>
    protected bool _isDestroyed;
    public bool isDestroyed { get { return _isDestroyed; } }
    #endregion

    #region 生命周期
    public virtual void DoUpdate()
    {
    }

    public virtual void DoFixedUpdate()
    {
    }

    public virtual void DoLateUpdate()
    {
    }

    public virtual void DoOnGUI()
    {
    }

    public virtual void DoDestroy()
    {
        _isDestroyed = true;
    }
    #endregion
}
