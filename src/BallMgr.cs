/*
 * Runs the ball side of each turn. While armed and not shooting, DoUpdate turns the touch position
 * into an aim angle and starts a shot when the touch is released. DoFixedUpdate then launches the
 * balls one at a time along that fixed direction, and after SHOW_BUTTON_TIME seconds of flight it
 * shows the recycle button and raises onAddSpeed(2). Balls reaching the fail line come back
 * through DownBall, which parks them; the first to land sets the next shooting x. Once every ball
 * has launched and none is flying, the shot ends and onRecycleAllBall fires. prepareNextLine or
 * RestartGame must be called to arm the next turn. _allBalls holds every ball; _shootBalls is the
 * snapshot taken at launch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 小球管理器：瞄准、依次射出、落地回收、临时小球
/// </summary>
public class BallMgr : WLogic
{
    #region 常量
    /// <summary>
    /// Ball radius in world units, used to keep the shooting position inside the walls and above
    /// the bottom edge.
    /// </summary>
    private const float BALL_RADIUS = 0.1f;
    private const float SPEED = 15f;
    /// <summary>
    /// 每隔几个物理帧射出一个（0.08秒游戏时间）
    /// </summary>
    private const int SHOOT_INTERVAL = 4;
    /// <summary>
    /// 飞行多久后出现加速和回收按钮（游戏时间秒）
    /// </summary>
    private const float SHOW_BUTTON_TIME = 5f;
    /// <summary>
    /// The aim is clamped to 8..172 degrees, so every shot leaves at least 8 degrees above
    /// horizontal.
    /// </summary>
    private const float MIN_ANGLE = 8f;
    private const float MAX_ANGLE = 172f;
    private const int ARROW_KEY = 10001;
    #endregion

    #region 公有参数
    public bool isReady { get { return _isReady; } }
    public int ballsCount { get { return _allBalls.Count; } }
    public int tempAddBallCount { get { return _allBalls.FindAll(b => b.isTemp).Count; } }
    /// <summary>
    /// 射击位置（世界坐标）
    /// </summary>
    public Vector2 ballCountUIPosition { get { return _shootPos; } }
    #endregion

    #region 变量
    private Transform _parent;
    private GamingScene _scene;
    private ArrowLine _arrowLine;
    private List<Ball> _allBalls = new List<Ball>();
    /// <summary>
    /// 本回合射出的小球
    /// </summary>
    private List<Ball> _shootBalls = new List<Ball>();
    private Vector2 _shootPos;
    private Vector2 _launchDir;
    private float _launchX;
    private float _angle;
    private bool _isReady;
    private bool _isAiming;
    private bool _isShooting;
    private bool _isFirstDown;
    private bool _isButtonShown;
    private int _launched;
    private int _stepCounter;
    private float _flyTime;
    private float _halfWidth;
    #endregion

    #region 事件机制
    public event Action<float, Vector2> onBallPositionChange;
    public event Action<int> onAddSpeed;
    public event Action<bool, bool[]> onShowRecycleButton;
    public event Action onRecycleAllBall;
    public event Action onShootBall;
    #endregion

    public BallMgr(Transform parent, GamingScene scene)
    {
        _parent = parent;
        _scene = scene;
        Rect rect = scene.gamingCamera.view_Rect;
        // Side walls reach 0.05 into the view.
        _halfWidth = rect.width / 2f - 0.05f - BALL_RADIUS - 0.01f;
        // The shooting line sits half the view height below the origin, raised by one ball radius.
        _shootPos = new Vector2(0, -rect.height / 2f + BALL_RADIUS);
        _arrowLine = new ArrowLine(ARROW_KEY, scene);
        _arrowLine.transform.SetParent(parent);
        _arrowLine.transform.gameObject.SetActive(false);
    }

    #region 生命周期
    public override void DoUpdate()
    {
        base.DoUpdate();
        // Aiming is ignored while balls are in flight, before prepareNextLine arms the turn, or
        // while the scene is not ready.
        if (_isShooting || !_isReady || !_scene.isReady)
        {
            return;
        }
        if (_scene.isTouching)
        {
            Vector3 world = _scene.gamingCamera.camera.ScreenToWorldPoint(Input.mousePosition);
            // Atan2 gives -180..180 degrees; a touch below and to the left (below -90) is shifted
            // by 360 so it clamps to MAX_ANGLE instead of MIN_ANGLE. Example: -170 becomes 190 and
            // clamps to 172, while -10 stays and clamps to 8.
            float angle = Mathf.Atan2(world.y - _shootPos.y, world.x - _shootPos.x) * Mathf.Rad2Deg;
            if (angle < -90f)
            {
                angle += 360f;
            }
            _angle = Mathf.Clamp(angle, MIN_ANGLE, MAX_ANGLE);
            _isAiming = true;
            _arrowLine.transform.gameObject.SetActive(true);
            _arrowLine.transform.position = _shootPos;
            _arrowLine.ShowMySelf(_angle, _scene.gamingCamera.view_Rect.height, 1);
        }
        else if (_isAiming)
        {
            // A release shoots only if at least one frame of aiming happened first.
            Deal2StartShoot();
        }
    }

    public override void DoFixedUpdate()
    {
        base.DoFixedUpdate();
        if (!_isShooting)
        {
            return;
        }
        // The post-increment makes launches fall on steps 0, 4, 8, …; with 3 balls the last leaves
        // at step 8.
        if (_launched < _shootBalls.Count && _stepCounter++ % SHOOT_INTERVAL == 0)
        {
            _shootBalls[_launched++].Shoot(_launchDir * SPEED);
            if (onShootBall != null)
            {
                onShootBall();
            }
            // Reports how many balls are still waiting, at the x where this shot began.
            RaisePositionChange(_shootBalls.Count - _launched, new Vector2(_launchX, _shootPos.y));
        }
        // Fly time keeps growing after the last launch until the shot ends, because only
        // _isShooting gates this method.
        _flyTime += Time.fixedDeltaTime;
        // 只在越过 SHOW_BUTTON_TIME 的那一步触发一次
        if (_flyTime >= SHOW_BUTTON_TIME && _flyTime - Time.fixedDeltaTime < SHOW_BUTTON_TIME)
        {
            Deal2ShowRecycleButton(true);
            if (onAddSpeed != null)
            {
                onAddSpeed(2);
            }
        }
    }

    public override void DoDestroy()
    {
        // Balls are destroyed before the aim line, then the base cleanup runs.
        DestroyAllBalls();
        _arrowLine.DoDestroy();
        base.DoDestroy();
    }
    #endregion

    #region 公开接口
    /// <summary>
    /// 准备下一回合射击
    /// </summary>
    public void prepareNextLine()
    {
        // Clearing first parks every ball at the shooting position, so the new turn starts with
        // all balls at rest.
        Deal2ClearAllMsg();
        _isReady = true;
        Deal2UpdateGameUIInfo();
    }

    /// <summary>
    /// 重建小球队列
    /// </summary>
    public void RestartGame(int count, float positionX = 0)
    {
        DestroyAllBalls();
        // The requested x is clamped into the walls, the same range DownBall uses.
        _shootPos.x = Mathf.Clamp(positionX, -_halfWidth, _halfWidth);
        for (int i = 0; i < count; i++)
        {
            _allBalls.Add(new Ball(_parent, _scene, false, 0));
        }
        prepareNextLine();
    }

    /// <summary>
    /// 回合结束：临时小球回合数减一，用完销毁
    /// </summary>
    public void Deal2EndOfTurn(int key)
    {
        // Walks backwards so RemoveAt does not skip the next element. A temporary ball added with
        // turns = 1 drops to 0 at the first end of turn and is destroyed.
        for (int i = _allBalls.Count - 1; i >= 0; i--)
        {
            if (_allBalls[i].isTemp && --_allBalls[i].turnsLeft <= 0)
            {
                _allBalls[i].DoDestroy();
                _allBalls.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// 停下所有小球，清除回合状态
    /// </summary>
    public void Deal2ClearAllMsg()
    {
        _isReady = false;
        _isAiming = false;
        _isShooting = false;
        _arrowLine.transform.gameObject.SetActive(false);
        Deal2ShowRecycleButton(false);
        for (int i = 0; i < _allBalls.Count; i++)
        {
            // Every ball, including those still flying, is stopped and moved to the shooting
            // position.
            _allBalls[i].Park(_shootPos);
        }
    }

    /// <summary>
    /// 一次回收所有小球
    /// </summary>
    public void RecycleAllBall()
    {
        // Only acts during a shot; otherwise nothing happens and no event is raised.
        if (!_isShooting)
        {
            return;
        }
        // Marking every ball as launched stops DoFixedUpdate from launching those still waiting.
        _launched = _shootBalls.Count;
        for (int i = 0; i < _shootBalls.Count; i++)
        {
            _shootBalls[i].Park(_shootPos);
        }
        Deal2EndOfShoot();
    }

    /// <summary>
    /// 小球落到失败线：停在射击线上，第一个落地的决定下次射击位置
    /// </summary>
    public void DownBall(Ball ball)
    {
        // Balls that are not flying are ignored, so a ball reported twice or already parked cannot
        // end the shot again.
        if (ball == null || !ball.isFlying)
        {
            return;
        }
        if (!_isFirstDown)
        {
            _isFirstDown = true;
            // Only the first ball to land moves the shooting x; later balls are parked at that
            // updated position.
            _shootPos.x = Mathf.Clamp(ball.transform.position.x, -_halfWidth, _halfWidth);
        }
        ball.Park(_shootPos);
        // The shot ends only after every snapshot ball has launched and none is still flying.
        if (_isShooting && _launched >= _shootBalls.Count && !_shootBalls.Exists(b => b.isFlying))
        {
            Deal2EndOfShoot();
        }
    }

    public T GetEntityByTransform<T>(Transform tf) where T : BounceEntity
    {
        // Only _allBalls is searched; the result is null when no ball matches or T is not Ball.
        Ball ball = _allBalls.Find(b => b.transform == tf);
        return ball as T;
    }

    /// <summary>
    /// 添加临时小球，持续 turns 回合
    /// </summary>
    public void AddTempBalls(int count, int turns)
    {
        for (int i = 0; i < count; i++)
        {
            AddBall(true, turns);
        }
        // During a shot the counter is left to the launch reports; temporary balls added then are
        // not in the snapshot and wait at the shooting position.
        if (!_isShooting)
        {
            Deal2UpdateGameUIInfo();
        }
    }

    /// <summary>
    /// 加球道具：下一回合多一个小球
    /// </summary>
    public void AddNewBall(Vector3 position, bool isForNextTurn)
    {
        // Adds one permanent ball parked at the shooting position; it is not in the current
        // snapshot, so it first flies on the next shot.
        AddBall(false, 0);
    }

    public void Deal2UpdateGameUIInfo()
    {
        RaisePositionChange(ballsCount, _shootPos);
    }
    #endregion

    #region 内部方法
    private void AddBall(bool isTemp, int turns)
    {
        Ball ball = new Ball(_parent, _scene, isTemp, turns);
        ball.Park(_shootPos);
        _allBalls.Add(ball);
    }

    private void Deal2StartShoot()
    {
        _isAiming = false;
        _isReady = false;
        _isShooting = true;
        _isFirstDown = false;
        _arrowLine.transform.gameObject.SetActive(false);
        // Unit vector from the angle, e.g. 90 degrees gives (0, 1); DoFixedUpdate scales it by
        // SPEED.
        _launchDir = new Vector2(Mathf.Cos(_angle * Mathf.Deg2Rad), Mathf.Sin(_angle * Mathf.Deg2Rad));
        _launchX = _shootPos.x;
        _shootBalls.Clear();
        // Snapshot of the balls for this shot; balls added later in the turn are not launched.
        _shootBalls.AddRange(_allBalls);
        _launched = 0;
        _stepCounter = 0;
        _flyTime = 0;
    }

    private void Deal2EndOfShoot()
    {
        _isShooting = false;
        Deal2ShowRecycleButton(false);
        if (onRecycleAllBall != null)
        {
            onRecycleAllBall();
        }
    }

    private void Deal2ShowRecycleButton(bool show)
    {
        // Raised only when the shown state changes, but the stored flag is always updated.
        if (_isButtonShown != show && onShowRecycleButton != null)
        {
            onShowRecycleButton(show, new bool[] { show });
        }
        _isButtonShown = show;
    }

    private void RaisePositionChange(float count, Vector2 position)
    {
        if (onBallPositionChange != null)
        {
            onBallPositionChange(count, position);
        }
    }

    private void DestroyAllBalls()
    {
        for (int i = 0; i < _allBalls.Count; i++)
        {
            _allBalls[i].DoDestroy();
        }
        _allBalls.Clear();
        _shootBalls.Clear();
    }
    #endregion
}
