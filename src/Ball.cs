/*
 * Wraps one ball view and its Rigidbody2D. Shoot gives the ball a velocity and marks it flying;
 * Park stops it, moves it to a position, clears the flying flag and puts it back on its own layer:
 * 12 for permanent balls, 13 for temporary ones. The rigidbody is looked up in InitGameObject,
 * which LoadGameObject calls before the constructor goes on, so it is already set when Shoot or
 * Park are used.
 */
using UnityEngine;

/// <summary>
/// 反弹小球：刚体无重力，层12（临时小球层13）
/// </summary>
public class Ball : BounceEntity
{
    #region 公有参数
    /// <summary>
    /// 正在飞行
    /// </summary>
    public bool isFlying { get { return _isFlying; } }
    /// <summary>
    /// 临时小球
    /// </summary>
    public bool isTemp { get { return _isTemp; } }
    /// <summary>
    /// 临时小球剩余回合数
    /// </summary>
    public int turnsLeft;
    #endregion

    #region 变量
    private const string RES_PATH = "Entity/ball";
    private Rigidbody2D _rigidbody;
    private bool _isFlying;
    private bool _isTemp;
    #endregion

    /// <summary>
    /// Balls are placed with row and column 0; their position comes from Park, not from the grid.
    /// </summary>
    public Ball(Transform parent, GamingScene scene, bool isTemp, int turns) : base(0, 0, scene)
    {
        _isTemp = isTemp;
        // Only meaningful for temporary balls; BallMgr.Deal2EndOfTurn decrements it and destroys
        // the ball at zero.
        turnsLeft = turns;
        LoadGameObject(RES_PATH, false);
        transform.SetParent(parent);
        CanCelRebouding();
    }

    protected override void InitGameObject()
    {
        base.InitGameObject();
        _rigidbody = loadGameobject.GetComponent<Rigidbody2D>();
    }

    #region 公开接口
    /// <summary>
    /// 以给定速度射出
    /// </summary>
    public void Shoot(Vector2 velocity)
    {
        _rigidbody.velocity = velocity;
        _isFlying = true;
    }

    /// <summary>
    /// 停下并放到射击线上
    /// </summary>
    public void Park(Vector2 position)
    {
        _rigidbody.velocity = Vector2.zero;
        transform.position = position;
        _isFlying = false;
        CanCelRebouding();
    }

    /// <summary>
    /// 取消反弹（层15），回到自己的层
    /// </summary>
    public void CanCelRebouding()
    {
        // Parking always calls this, so a ball that was on layer 15 during flight returns to 12 or
        // 13 when it lands.
        loadGameobject.layer = _isTemp ? 13 : 12;
    }
    #endregion
}
