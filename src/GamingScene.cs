/*
 * Runs one turn-based ball-and-block game scene. Enter centres the camera and builds a world-space
 * canvas, four wall colliders and a trigger line below the view, then creates the ball manager and
 * subscribes to its events. A block manager is built later by StartGame or RestoreGame through
 * CreateBlockMgr; each update callback ticks a manager only while it is non-null and not
 * destroyed. Most manager events are re-raised as this scene's public events for UI code.
 * Recycling all balls ends the turn, which either finishes the game or creates the next line, and
 * colliders reaching the bottom trigger drive ball landing and the fail/revive path.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using XFramework;
using UnityEngine.UI;
using GameEnumUtil;

/// <summary>
/// 类名采用大驼峰法则，要有缩写解释
/// </summary>
public class GamingScene : GameScene
{
    #region 公有参数
    public GamingCamera gamingCamera { get { return _gamingCamera; } }
    public Vector2 UI_Rect { get { return _uiRect; } }
    /// <summary>
    /// This is read from the loader's row data on each access, and it is the key passed to both
    /// managers' end-of-turn handling.
    /// </summary>
    public int gameSceneKey { get { return sceneLoader.sceneRowData.key; } }
    /// <summary>
    /// Returns false until both managers exist, then true only when each reports isReady. Callers
    /// can poll it safely before StartGame has built the block manager.
    /// </summary>
    public bool isReady
    {
        get
        {
            if (_ballMgr == null || _blockMgr == null)
            {
                return false;
            }
            return _ballMgr.isReady && _blockMgr.isReady;
        }
    }
    public int score { get { return _score; } }
    #endregion

    #region 变量
    /// <summary>
    /// 相机
    /// </summary>
    protected GamingCamera _gamingCamera;
    /// <summary>
    /// 可视范围
    /// </summary>
    protected Vector2 _uiRect;
    /// <summary>
    /// 射击等细节
    /// </summary>
    public bool isTouching;
    /// <summary>
    /// 场景3D UI 的跟节点
    /// </summary>
    protected Canvas _3DCanvas;
    /// <summary>
    /// 左青龙
    /// </summary>
    private BoxCollider2D _leftWall;
    /// <summary>
    /// 右白虎
    /// </summary>
    private BoxCollider2D _rightWall;
    /// <summary>
    /// 上朱雀
    /// </summary>
    private BoxCollider2D _upWall;
    /// <summary>
    /// 下玄武
    /// </summary>
    private BoxCollider2D _downWall;
    /// <summary>
    /// 大兄弟别撞我啊啊啊~
    /// </summary>
    protected BoxCollider2D _failCheckLine;
    /// <summary>
    /// 当前分数
    /// </summary>
    protected int _score;

    /// <summary>
    /// 子弹管理器
    /// </summary>
    protected BallMgr _ballMgr;
    /// <summary>
    /// 方块管理器
    /// </summary>
    protected BaseBlockMgr _blockMgr;

    /// <summary>
    /// 记录相关回调事件 key
    /// </summary>
    protected uint[] _callBackKey = new uint[5];
    /// <summary>
    /// 判断一下正在进行失败判断！
    /// </summary>
    protected bool _isFailing = false;
    /// <summary>
    /// 排序
    /// </summary>
    protected Dictionary<Int32, List<BaseBlock>> _row2BlockDict = new Dictionary<int, List<BaseBlock>>();

    #endregion

    #region 事件机制
    /// <summary>
    /// 分数变化
    /// </summary>
    public event Action<int, float> onChangeScore;
    /// <summary>
    /// 小球数目变化
    /// </summary>
    public event Action<float, Vector2> onBallCountChange;
    /// <summary>
    /// 添加加速按钮
    /// </summary>
    public event Action<int> onAddSpeedControll;
    /// <summary>
    /// 添加回收按钮
    /// </summary>
    public event Action<bool, bool[]> onShowRecycleButton;
    /// <summary>
    /// 回合相关
    /// </summary>
    public event Action<int> onCheckPoint;
    /// <summary>
    /// 金币相关
    /// </summary>
    public event Action<int> onChangeCoins;
    /// <summary>
    /// 被控制的状态消息
    /// </summary>
    public event Action<int, string> onChangeConfig;
    /// <summary>
    /// 死亡警告
    /// </summary>
    public event Action onDeadWarning;
    /// <summary>
    /// 解除类死亡警告
    /// </summary>
    public event Action onClosedDeadWarning;
    #endregion

    #region 重写基类的生命周期
    /// <summary>
    /// Nothing is built unless base.Enter succeeds. The block manager is not created here, so until
    /// StartGame or RestoreGame runs, the update loops tick only the ball manager.
    /// </summary>
    public override bool Enter(WSceneLoader loader)
    {
        if (base.Enter(loader))
        {
            //相机
            _gamingCamera = GetCamera<GamingCamera>();
            // Centring the camera at the origin is what lets the walls and trigger line below,
            // placed at plus or minus half the view size around zero, line up with the view edges.
            _gamingCamera.transform.position = Vector3.zero;
            //可视范围
            _uiRect = new Vector2(_gamingCamera.view_Rect.width * _gamingCamera.pixel2WorldUnit, _gamingCamera.view_Rect.height * _gamingCamera.pixel2WorldUnit);

            //创建UICanvas
            _3DCanvas = new GameObject("3DWorldCanvas").AddComponent<Canvas>();
            // A world-space canvas drawn by the gaming camera. Both managers receive its transform
            // as their root, and DoClean destroys it.
            _3DCanvas.renderMode = RenderMode.WorldSpace;
            _3DCanvas.worldCamera = _gamingCamera.camera;
            CanvasScaler scaler = _3DCanvas.gameObject.AddComponent<CanvasScaler>();
            scaler.dynamicPixelsPerUnit = 1;

            //碰撞脚本相关的
            _failCheckLine = new GameObject("大兄弟别撞我啊啊啊~").AddComponent<BoxCollider2D>();
            // The line is a trigger, so things pass through it and only fire
            // _failCheck2DDivertor_onTriggerEnter2D. The kinematic, gravity-free body keeps it in
            // place, and continuous detection helps it catch fast movers crossing its 0.2 height.
            _failCheckLine.isTrigger = true;
            Rigidbody2D rigidBody2D = _failCheckLine.gameObject.AddComponent<Rigidbody2D>();
            rigidBody2D.gravityScale = 0;
            rigidBody2D.bodyType = RigidbodyType2D.Kinematic;
            rigidBody2D.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            _failCheckLine.gameObject.layer = 10;
            _failCheckLine.size = new Vector2(_gamingCamera.view_Rect.width, 0.2f);
            // Example: for a view 6 wide and 10 high, the line is 6 by 0.2, centred at y = -5.15
            // and spanning -5.25 to -5.05. That overlaps most of the bottom wall, which spans -5.2
            // to -5.0, just below the view.
            _failCheckLine.gameObject.transform.position = new Vector2(0, -(_gamingCamera.view_Rect.height / 2f + 0.15f));
            Trigger2DDivertor _failCheck2DDivertor = _failCheckLine.gameObject.AddComponent<Trigger2DDivertor>();
            _failCheck2DDivertor.onTriggerEnter2D += _failCheck2DDivertor_onTriggerEnter2D;

            //左青龙
            _leftWall = new GameObject("左青龙").AddComponent<BoxCollider2D>();
            _leftWall.size = new Vector2(0.2f, _gamingCamera.view_Rect.height + 0.2f);
            // Each side wall is centred 0.05 outside the half-width. For width 6 the left wall is
            // at x = -3.05 and, being 0.2 thick, spans -3.15 to -2.95. Its height of view height +
            // 0.2 closes the corners.
            _leftWall.transform.localPosition = new Vector3(-(_gamingCamera.view_Rect.width / 2f + 0.05f), 0, 0);
            _leftWall.gameObject.layer = 8;

            _rightWall = new GameObject("右白虎").AddComponent<BoxCollider2D>();
            _rightWall.size = new Vector2(0.2f, _gamingCamera.view_Rect.height + 0.2f);
            _rightWall.transform.localPosition = new Vector3(_gamingCamera.view_Rect.width / 2f + 0.05f, 0, 0);
            _rightWall.gameObject.layer = 8;

            _upWall = new GameObject("上朱雀").AddComponent<BoxCollider2D>();
            _upWall.size = new Vector2(_gamingCamera.view_Rect.width + 0.2f, 0.3f);
            // The top wall is 0.3 thick and centred 0.05 above the half-height, so for height 10
            // it spans 4.9 to 5.2.
            _upWall.transform.localPosition = new Vector3(0, _gamingCamera.view_Rect.height / 2f + 0.05f, 0);
            _upWall.gameObject.layer = 8;

            _downWall = new GameObject("下玄武").AddComponent<BoxCollider2D>();
            _downWall.size = new Vector2(_gamingCamera.view_Rect.width + 0.2f, 0.2f);
            _downWall.transform.localPosition = new Vector3(0, -(_gamingCamera.view_Rect.height / 2f + 0.1f), 0);
            // Only the bottom wall uses layer 9 instead of 8, and only it gets a collision
            // divertor. Its exit handler acts on objects on layer 15.
            _downWall.gameObject.layer = 9;
            Collision2DDivertor _downWall2DDivertor = _downWall.gameObject.AddComponent<Collision2DDivertor>();
            _downWall2DDivertor.onCollisionExit2D += _downWall2DDivertor_onCollisionExit2D;

            //初始化小球队列
            _ballMgr = new BallMgr(_3DCanvas.transform, this);
            //射出发数
            _ballMgr.onBallPositionChange += OnBallPositionChange;
            //添加加速按钮
            _ballMgr.onAddSpeed += OnAddSpeedButtonShow;
            //添加不同风火雷回收按钮
            _ballMgr.onShowRecycleButton += OnRecycleButtonShow;
            //点击回收按钮
            _ballMgr.onRecycleAllBall += OnRecycleAllBalls;
            //射击小球
            _ballMgr.onShootBall += OnShootBall;
            WEntry.instance.GetManager<WAudioManager>().Play(10008);
            //判断一下咯
            if (!PlayerPrefs.HasKey(PlayerPrefsKey.CoinsNumber.ToString()))
            {
                // The 500 coins are granted only when PlayerPrefs has no CoinsNumber key yet. Once
                // a coin count is saved, later entries keep the stored total.
                XSingleton<DataSingleton>.Instance.GameCoin += 500;
            }
            XSingleton<DataSingleton>.Instance.Check2DealVerson();
            //adjust 广告
            XSingleton<AdjustSdk>.Instance.Create();
            return true;
        }
        return false;
    }

    /// <summary>
    /// The order is ball manager, then block manager, then effects. A manager is skipped once it is
    /// null or destroyed, which happens after DoClean, after BackToStagePanel, or when
    /// CreateBlockMgr replaces it.
    /// </summary>
    public override void DoUpdate()
    {
        base.DoUpdate();

        #region  小球相关
        if (_ballMgr != null && !_ballMgr.isDestroyed)
        {
            _ballMgr.DoUpdate();
        }
        #endregion

        #region 方块相关
        if (_blockMgr != null && !_blockMgr.isDestroyed)
        {
            _blockMgr.DoUpdate();
        }
        #endregion

        #region 效果相关
        // The list is compacted while it is walked: a destroyed entry is removed, and i-- with
        // max-- makes the loop re-read the same index, which now holds the next item. Example:
        // with [a, b, c] and b destroyed, b is removed at i = 1 and max drops from 3 to 2; i
        // returns to 0, then c is updated at i = 1.
        for (int i = 0, max = _allEffectEntity.Count; i < max; i++)
        {
            if (_allEffectEntity[i].isDestroyed)
            {
                _allEffectEntity.RemoveAt(i);
                i--;
                max--;
                continue;
            }
            _allEffectEntity[i].DoUpdate();
        }
        #endregion
    }

    /// <summary>
    /// Uses the same null/destroyed guard and ball-then-block order as DoUpdate; effects are not
    /// ticked here.
    /// </summary>
    public override void DoFixedUpdate()
    {
        base.DoFixedUpdate();

        #region  小球相关
        if (_ballMgr != null && !_ballMgr.isDestroyed)
        {
            _ballMgr.DoFixedUpdate();
        }
        #endregion

        #region 方块相关
        if (_blockMgr != null && !_blockMgr.isDestroyed)
        {
            _blockMgr.DoFixedUpdate();
        }
        #endregion
    }

    public override void DoLateUpdate()
    {
        base.DoLateUpdate();

        #region  小球相关
        if (_ballMgr != null && !_ballMgr.isDestroyed)
        {
            _ballMgr.DoLateUpdate();
        }
        #endregion

        #region 方块相关
        if (_blockMgr != null && !_blockMgr.isDestroyed)
        {
            _blockMgr.DoLateUpdate();
        }
        #endregion
    }

    public override void DoOnGUI()
    {
        base.DoOnGUI();

        #region  小球相关
        if (_ballMgr != null && !_ballMgr.isDestroyed)
        {
            _ballMgr.DoOnGUI();
        }
        #endregion

        #region 方块相关
        if (_blockMgr != null && !_blockMgr.isDestroyed)
        {
            _blockMgr.DoOnGUI();
        }
        #endregion
    }

    /// <summary>
    /// Teardown order is: unsubscribe and destroy each manager, destroy live effects, destroy the
    /// canvas and the five colliders, then run base.DoClean. The managers are nulled so the update
    /// loops stop touching them. Every step is null-guarded because DoDestroy calls this even if
    /// Enter never built these objects.
    /// </summary>
    public override void DoClean()
    {
        if (_ballMgr != null)
        {
            _ballMgr.onBallPositionChange -= OnBallPositionChange;
            _ballMgr.onAddSpeed -= OnAddSpeedButtonShow;
            _ballMgr.onShowRecycleButton -= OnRecycleButtonShow;
            _ballMgr.onRecycleAllBall -= OnRecycleAllBalls;
            if (!_ballMgr.isDestroyed)
            {
                _ballMgr.DoDestroy();
            }
            _ballMgr = null;
        }

        if (_blockMgr != null)
        {
            _blockMgr.onAllBlockCrashed -= OnCheckPoint;
            _blockMgr.onChangeConfig -= OnChangeConfig;
            _blockMgr.onChangeScore -= OnChangeScore;
            if (!_blockMgr.isDestroyed)
            {
                _blockMgr.DoDestroy();
            }
            _blockMgr = null;
        }

        // Effects are only destroyed here and stay in the list; DoUpdate prunes destroyed entries
        // on its next pass.
        for (int i = 0, max = _allEffectEntity.Count; i < max; i++)
        {
            if (!_allEffectEntity[i].isDestroyed)
            {
                _allEffectEntity[i].DoDestroy();
            }
        }

        if (_3DCanvas != null)
        {
            UnityEngine.Object.DestroyObject(_3DCanvas.gameObject);
        }
        _3DCanvas = null;

        if (_failCheckLine != null)
        {
            UnityEngine.Object.DestroyObject(_failCheckLine.gameObject);
        }

        if (_leftWall != null)
        {
            UnityEngine.Object.DestroyObject(_leftWall.gameObject);
        }

        if (_rightWall != null)
        {
            UnityEngine.Object.DestroyObject(_rightWall.gameObject);
        }

        if (_upWall != null)
        {
            UnityEngine.Object.DestroyObject(_upWall.gameObject);
        }

        if (_downWall != null)
        {
            UnityEngine.Object.DestroyObject(_downWall.gameObject);
        }
        base.DoClean();
    }

    public override void DoDestroy()
    {
        // Cleaning first releases the managers and colliders before base destruction runs.
        DoClean();
        base.DoDestroy();
    }
    #endregion

    #region 公开接口
    /// <summary>
    /// Either getter may return null: the ball manager before Enter or after DoClean, and the block
    /// manager also before StartGame or RestoreGame.
    /// </summary>
    public BallMgr ballMgr { get { return _ballMgr; } }
    public BaseBlockMgr blockMgr { get { return _blockMgr; } }
    #endregion

    #region 基类方法
    /// <summary>
    /// 处理回合结束相关逻辑
    /// </summary>
    /// <param name="saveOnly">仅保存存档</param>
    protected virtual void Deal2EndOfTurn(bool saveOnly = false)
    {
        //是否通过游戏
        bool isBreak = false;
        // The block manager resolves the turn first and reports through isBreak whether the game
        // was cleared. The ball manager runs its own end-of-turn step only when the block manager
        // returns true.
        if (_blockMgr.Deal2EndOfTurn(gameSceneKey, out isBreak))
        {
            _ballMgr.Deal2EndOfTurn(gameSceneKey);
        }
        // The score mirrors the block manager's precentLevel after each turn, whichever branch ran
        // above.
        _score = _blockMgr.precentLevel;

        //判断是否通过游戏
        if (isBreak)
        {
            // On a cleared game, messages are cleared without effects before Deal2FinishedGame,
            // and then an interstitial ad is requested. saveOnly does not stop this; it only
            // suppresses creating the next line.
            Deal2ClearAllMsg(false);
            _blockMgr.Deal2FinishedGame();
            //当前是广告打点位置
            MagicSDKUtil.ShowInterstialAD(DataRecord.PlayStageTrack, (DataRecord.IsShowRateBoard == 1 || DataRecord.IsRate), 0);
        }
        //创建下一回合小球和方块
        if (!isBreak && !saveOnly)
        {
            // This runs only when the game was not cleared and saveOnly is false.
            // OnRecycleAllBalls uses the default, so each recycle that does not clear the game
            // builds a new line.
            CreateNextLine();
        }
    }
    /// <summary>
    /// 创建下一回合的方块和小球行
    /// </summary>
    protected virtual void CreateNextLine(params object[] args)
    {
        // Blocks are created before the ball manager prepares its next line.
        _blockMgr.CreateNextLineBlocks();
        _ballMgr.prepareNextLine();
        XSingleton<AdjustSdk>.Instance.calculateDayPlayTime();
    }

    /// <summary>
    /// 游戏失败检测！
    /// </summary>
    protected virtual void FailedCheck(Transform transform)
    {
        // Reached once per fail from the bottom trigger, with the transform that crossed it.
        // isTouching is cleared. If the block manager allows a revive, RevivePanel opens with a
        // callback that calls ReviveGame on that same transform; otherwise the game ends at once.
        Debug.Log("游戏失败！");
        isTouching = false;
        if (_blockMgr.isCanRevive)
        {
            WEntry.instance.GetManager<GameUIManager>().OpenPanel<RevivePanel>(false, null, new Action(() => ReviveGame(transform)));
        }
        else
        {
            Deal2OverGame();
        }
    }

    /// <summary>
    /// 构造玩法管理类
    /// </summary>
    protected bool CreateBlockMgr(BlockMgrType type, int key)
    {
        //销毁之前的管理类
        if (_blockMgr != null && !_blockMgr.isDestroyed)
        {
            // A live previous manager is destroyed before the factory writes the new one into
            // _blockMgr through its out parameter.
            _blockMgr.DoDestroy();
        }
        //基于工厂模式的构造
        if (!BounceFactory.TryCreateBlockMgrByType(type, _3DCanvas.transform, this, key, out _blockMgr))
        {
            // On failure this returns false and subscribes no events. StartGame still goes on to
            // RestartGame, which goes back to the stage panel if _blockMgr ended up null.
            Debug.LogError("_blockMgr 传递错误！");
            return false;
        }
        //状态机制
        //达到标记目标事件
        _blockMgr.onAllBlockCrashed += OnCheckPoint;
        //当前玩法特殊事件通用触发
        _blockMgr.onChangeConfig += OnChangeConfig;
        //死亡警告
        _blockMgr.onDeadWarning += OnDeadWarning;
        _blockMgr.onClosedDeadWarning += OnClosedDeadWarning;
        //当前分数
        _blockMgr.onChangeScore += OnChangeScore;
        return true;
    }

    /// <summary>
    /// 取消添加的回调事件
    /// </summary>
    protected void CancelAllCallBackEvent()
    {
        for (int i = 0, max = _callBackKey.Length; i < max; i++)
        {
            WEntry.instance.GetManager<WCallBackManager>().RemoveCallBack(_callBackKey[i]);
        }
    }
    #endregion

    #region 用于内外调用
    /// <summary>
    /// 开始游戏时候的逻辑封装 并同步开始该场景的ui 
    /// 外部调用，创建当前游戏，并创建之前已经创造了的关卡
    /// </summary>
    public virtual bool StartGame(BlockMgrType type, int key)
    {
        // Stage_UI "0" is sent only when the manager was built. RestartGame always follows and its
        // result is returned, so false means no game started and the panel switch has already been
        // requested.
        if (CreateBlockMgr(type, key))
        {
            _blockMgr.RecieveMessageFromOthers(EMessageType.Stage_UI, "0");
        }
        return RestartGame();
    }
    /// <summary>
    /// 重新开始游戏
    /// </summary>
    public virtual bool RestartGame()
    {
        //清除场景上所有碰撞消息
        if (_blockMgr != null && _ballMgr != null)
        {
            //清除所有效果
            for (int i = 0, max = _allEffectEntity.Count; i < max; i++)
            {
                // Live effects are destroyed but stay listed; DoUpdate removes them on its next
                // pass.
                if (!_allEffectEntity[i].isDestroyed)
                {
                    _allEffectEntity[i].DoDestroy();
                }
            }
            //清除所有消息
            Deal2ClearAllMsg(false);
            // Resetting this flag lets the bottom trigger start a new fail check in the fresh
            // game.
            _isFailing = false;
            // The block manager decides the starting ball count and the ball manager restarts with
            // it, so the blocks must reset first.
            int ballCount = _blockMgr.RestartGame();
            _ballMgr.RestartGame(ballCount);
            //创建初始化方块
            _ballMgr.prepareNextLine();
            return true;
        }
        // Without both managers nothing can restart, so control goes back to the challenge or home
        // panel instead.
        BackToStagePanel();
        return false;
    }
    /// <summary>
    /// 发挥中途关闭游戏的作用
    /// </summary>
    public virtual void RestoreGame(BlockMgrType type, int key)
    {
        // Rebuilds the manager, then reloads the saved step before telling the block manager the
        // game was resumed with Stage_UI "1"; StartGame sends "0" instead.
        CreateBlockMgr(type, key);

        // CreateBlockMgr's return value is ignored here; this null check alone decides whether the
        // saved step is reloaded.
        if (_blockMgr != null)
        {
            Back2LastStep();
            _blockMgr.RecieveMessageFromOthers(EMessageType.Stage_UI, "1");
        }
    }
    /// <summary>
    /// 复活相关
    /// </summary>
    public virtual void ReviveGame(Transform transform)
    {
        //该玩法处理失败后回调这里
        bool isBreak = false;
        // Called from the RevivePanel callback. The block manager handles the revive and reports
        // whether the game now counts as cleared. A cleared game finishes; otherwise the ball
        // manager prepares the next line and progress is saved. _isFailing is cleared in both
        // cases so later fail triggers work again.
        if (_blockMgr.Deal2ReviveGame(transform, out isBreak))
        {
            Debug.Log("游戏复活调用成功！");
        }
        //是否通过游戏
        if (isBreak)
        {
            Deal2ClearAllMsg(false);
            _blockMgr.Deal2FinishedGame();
        }
        else
        {
            _ballMgr.prepareNextLine();
            _blockMgr.Deal2SaveGameProcess();
        }
        _isFailing = false;
    }
    /// <summary>
    /// 失败游戏
    /// </summary>
    public virtual void Deal2OverGame()
    {
        #region 结算相关
        // The failure is recorded before messages are cleared with showEffect true. _isFailing
        // stays set, so no further fail check fires until RestartGame or ReviveGame resets it.
        _blockMgr.Deal2FailedGame();
        Deal2ClearAllMsg(true);
        //当前是广告打点位置
        MagicSDKUtil.ShowInterstialAD(DataRecord.PlayStageTrack, (DataRecord.IsShowRateBoard == 1 || DataRecord.IsRate), 0);
        #endregion
    }
    /// <summary>
    /// 清除外界消息，包含具体球形状态
    /// </summary>
    public virtual void Deal2ClearAllMsg(bool showEffect = false)
    {
        // Both managers are null-checked; only the block side receives showEffect.
        if (_blockMgr != null)
        {
            _blockMgr.Deal2ClearAllMsg(showEffect);
        }
        if (_ballMgr != null)
        {
            _ballMgr.Deal2ClearAllMsg();
        }
    }
    /// <summary>
    /// 回收所有反弹球
    /// 通过道具 和 按钮方式 回收所有反弹球
    /// </summary>
    public virtual void Deal2RecycleAllBalls()
    {
        _ballMgr.RecycleAllBall();
    }
    /// <summary>
    /// 回到GamingPanel
    /// </summary>
    public virtual void BackToStagePanel()
    {
        //清楚所有可能存在的效果！
        Deal2ClearAllMsg(false);
        // A stage-mode manager sends the player to ChallengePanel with the stage's sortIndex. Any
        // other type, or a null manager, goes to HomePanel.
        if (_blockMgr is BaseStageBlockMgr)
        {
            var blockMgr = _blockMgr as BaseStageBlockMgr;
            // sortIndex is copied into a local before the manager is destroyed below, so the close
            // callback, which may run later, uses the copy.
            int checkPoint = blockMgr.stageRowdata.sortIndex;
            WEntry.instance.GetManager<GameUIManager>().ClosePanel<GamePanel>(false, panel => WEntry.instance.GetManager<GameUIManager>().OpenPanel<ChallengePanel>(false, null, new int[] { checkPoint }));
        }//返回home界面
        else
        {
            WEntry.instance.GetManager<GameUIManager>().ClosePanel<GamePanel>(false, panel => WEntry.instance.GetManager<GameUIManager>().OpenPanel<HomePanel>(false, null));
        }
        //销毁数据
        if (_blockMgr != null && !_blockMgr.isDestroyed)
        {
            // The manager is destroyed but not nulled. The update loops and later calls skip it
            // through isDestroyed.
            _blockMgr.DoDestroy();
        }
    }
    /// <summary>
    /// gamepanel界面更新的调用方法
    /// </summary>
    public void Deal2UpdateGameUIInfo()
    {
        // Refreshes the UI from whichever managers exist; Back2LastStep calls this after
        // rebuilding the ball state.
        if (_ballMgr != null)
        {
            _ballMgr.Deal2UpdateGameUIInfo();
        }
        if (_blockMgr != null)
        {
            _blockMgr.Deal2UpdateGameUIInfo();
        }
    }
    #endregion

    #region Meessage Dealer
    /// <summary>
    /// 小球数目与位置变化
    /// </summary>
    protected virtual void OnBallPositionChange(float ballCount, Vector2 posx)
    {
        // Relays the ball manager's count and position. Like the other relays below, it does
        // nothing when there are no subscribers.
        if (onBallCountChange != null)
        {
            onBallCountChange(ballCount, posx);
        }
    }

    /// <summary>
    /// 回收所有小球 感知到消息 并回合结束 
    /// </summary>
    protected virtual void OnRecycleAllBalls()
    {
        // Recycling all balls ends the turn with saveOnly false, so a new line follows unless the
        // game is cleared.
        Deal2EndOfTurn();
    }

    /// <summary>
    /// 射击消息 
    /// 当前伤害为0 是否要计算全屏效果
    /// </summary>
    protected virtual void OnShootBall()
    {
        _blockMgr.CalculateCrashedScore(0, Vector3.zero, true);
    }

    /// <summary>
    /// 添加加速事件
    /// </summary>
    protected void OnAddSpeedButtonShow(int speed)
    {
        if (onAddSpeedControll != null)
        {
            onAddSpeedControll(speed);
        }
    }

    /// <summary>
    /// 添加回收事件
    /// </summary>
    protected void OnRecycleButtonShow(bool willShow, bool[] enableArray)
    {
        if (onShowRecycleButton != null)
        {
            onShowRecycleButton(willShow, enableArray);
        }
    }
    /// <summary>
    /// 完成回合消息
    /// </summary>
    protected void OnCheckPoint(int score)
    {
        if (onCheckPoint != null)
        {
            onCheckPoint(score);
        }
    }
    /// <summary>
    /// 额外添加一些金币经典钻石
    /// </summary>
    public void OnAddNewCoins(int addCoin)
    {
        // The stored coin total is raised first, and subscribers receive the new total, not the
        // amount added.
        XSingleton<DataSingleton>.Instance.GameCoin += addCoin;
        if (onChangeCoins != null)
        {
            onChangeCoins(XSingleton<DataSingleton>.Instance.GameCoin);
        }
    }
    /// <summary>
    /// 处理用属性值控制的，比如血量掉落
    /// </summary>
    protected void OnChangeScore(int score, float fillCount)
    {
        if (onChangeScore != null)
        {
            onChangeScore(score, fillCount);
        }
    }
    /// <summary>
    /// 被控制状态改变时候触发消息
    /// </summary>
    public void OnChangeConfig(int config_1, string config_2)
    {
        if (onChangeConfig != null)
        {
            onChangeConfig(config_1, config_2);
        }
    }
    /// <summary>
    /// 最下一行有方块，发出警告
    /// </summary>
    public void OnDeadWarning()
    {
        if (onDeadWarning != null)
        {
            onDeadWarning();
        }
    }
    /// <summary>
    /// 当前警告可以消除
    /// </summary>
    public void OnClosedDeadWarning()
    {
        if (onClosedDeadWarning != null)
        {
            onClosedDeadWarning();
        }
    }
    #endregion

    #region 碰撞触发的功能
    /// <summary>
    /// 当前小球在最下端
    /// </summary>
    private void _failCheck2DDivertor_onTriggerEnter2D(Collider2D obj)
    {
        // Objects on layer 12 or 13 are looked up as Ball entities and handed to DownBall. Layer
        // 11 starts the fail check only once, because _isFailing blocks repeats until ReviveGame
        // or RestartGame clears it. The two checks are independent ifs.
        if (obj.gameObject.layer == 12 || obj.gameObject.layer == 13)
        {
            _ballMgr.DownBall(_ballMgr.GetEntityByTransform<Ball>(obj.gameObject.transform));
        }
        if (obj.gameObject.layer == 11 && !_isFailing)
        {
            _isFailing = true;
            FailedCheck(obj.gameObject.transform);
        }
    }

    /// <summary>
    /// 碰撞玄武的时候 顺便更改其方向
    /// </summary>
    private void _downWall2DDivertor_onCollisionExit2D(Collision2D obj)
    {
        // When an object on layer 15 leaves the bottom wall, its Ball entity has its rebounding
        // cancelled.
        if (obj.gameObject.layer == 15)
        {
            _ballMgr.GetEntityByTransform<Ball>(obj.gameObject.transform).CanCelRebouding();
        }
    }
    #endregion

    #region 获取当前场景中存在的功能类
    /// <summary>
    /// The ball manager is tried before the block manager. The result is null when neither is a T
    /// or both are null; for example, asking for BaseBlockMgr before StartGame returns null.
    /// </summary>
    public T GetEntityManager<T>() where T : WLogic
    {
        //在小球队列中查找
        T result = _ballMgr as T;
        if (result != null)
        {
            return result;
        }
        //在方块队列中查找结果
        result = _blockMgr as T;
        if (result != null)
        {
            return result;
        }
        //查询无果
        return null;
    }
    #endregion

    #region 增加和删除场景中额外标签
    /// <summary>
    /// 添加特定效果标签，在回合结束统一销毁，例如放大镜效果 或者 锤子砸屏幕等等
    /// </summary>
    public void AddEffect(WEffect effect)
    {
        // Duplicates are ignored. Listed effects are ticked by DoUpdate and destroyed by DoClean
        // and RestartGame.
        if (!_allEffectEntity.Contains(effect))
        {
            _allEffectEntity.Add(effect);
        }
    }
    /// <summary>
    /// 移除特效标签
    /// </summary>
    public void RemoveEffect(WEffect effect)
    {
        if (_allEffectEntity.Contains(effect))
        {
            _allEffectEntity.Remove(effect);
        }
    }
    #endregion

    #region lup GM 工具等功能 
    /// <summary>
    /// 添加临时小球 并测试
    /// </summary>
    public bool AddTempBalls(int count, int turns)
    {
        //添加临时球 并同时保存数据
        if (_ballMgr != null)
        {
            // Returns false only when there is no ball manager; otherwise progress is saved at
            // once through the block manager.
            _ballMgr.AddTempBalls(count, turns);
            _blockMgr.Deal2SaveGameProcess();
            return true;
        }
        return false;
    }

    /// <summary>
    /// 回退上一步的关卡
    /// </summary>
    public void Back2LastStep()
    {
        // The block manager supplies the saved ball count, backup balls and position offset. The
        // ball manager restarts from them, the backups are re-added as temp balls for one turn,
        // and the UI is refreshed. RestoreGame relies on this to resume a saved game.
        int ballCount = 0;
        float positionOffset = 0f;
        int backUpBalls = 0;
        _blockMgr.Deal2BackLastStep(out ballCount, out backUpBalls, out positionOffset);
        _ballMgr.RestartGame(ballCount, positionOffset);
        _ballMgr.AddTempBalls(backUpBalls, 1);
        Deal2UpdateGameUIInfo();
    }

    /// <summary>
    /// 擊打某一行方塊
    /// </summary>
    /// <param name="row"></param>
    public void HitBlocksByRow(int row)
    {
        // The Hit variants pass 1 with the crash flag off; the Crash variants pass 0 with it on.
        _blockMgr.HitBlocksByRow(row, 1, false);
    }
    /// <summary>
    /// 爆炸某一行方塊
    /// </summary>
    /// <param name="row"></param>
    public void CrashBlocksByRow(int row)
    {
        _blockMgr.HitBlocksByRow(row, 0, true);
    }
    /// <summary>
    /// 擊打某一列方塊
    /// </summary>
    /// <param name="column"></param>
    public void HitBlocksByColumn(int column)
    {
        _blockMgr.HitBlocksByColumn(column, 1, false);
    }
    /// <summary>
    /// 爆炸某一列方塊
    /// </summary>
    /// <param name="column"></param>
    public void CrashtBlocksByColumn(int column)
    {
        _blockMgr.HitBlocksByColumn(column, 0, true);
    }
    /// <summary>
    /// 爆炸某一列方塊，指定爆炸某个区间
    /// </summary>
    /// <param name="column"></param>
    public void CrashtBlocksByColumn(int column, int minRow, int maxRow)
    {
        // Range overloads limit the crash to the given row span of a column, or the given column
        // span of a row.
        _blockMgr.HitBlocksByColumn(column, minRow, maxRow, 0, true);
    }
    /// <summary>
    /// 爆炸某一行方塊，指定爆炸某个区间
    /// </summary>
    /// <param name="row"></param>
    public void CrashBlocksByRow(int row, int minColumn, int maxColumn)
    {
        _blockMgr.HitBlocksByRow(row, minColumn, maxColumn, 0, true);
    }
    /// <summary>
    /// 搞事情的作用
    /// </summary>
    public void HitAllBlock(int demage, bool isCrashed)
    {
        _blockMgr.HitAllBlocks(demage, isCrashed);
    }
    /// <summary>
    /// 击炸屏幕方块
    /// </summary>
    /// <param name="percent"></param>
    public void HitAllBlock(float percent)
    {
        // The effect is centred on the camera and registered so DoUpdate ticks it. After the
        // percentage hit, a cleared board finishes the game; otherwise progress is saved.
        WEffect effect1 = new WEffect(10005, null, null);
        effect1.transform.position = _gamingCamera.transform.position;
        AddEffect(effect1);
        _blockMgr.HitAllBlocks(percent);
        if (_blockMgr.Deal2JudgeGameFinished())
        {
            Deal2ClearAllMsg(false);
            _blockMgr.Deal2FinishedGame();
        }
        else
        {
            _blockMgr.Deal2SaveGameProcess();
        }
    }
    #endregion
}
