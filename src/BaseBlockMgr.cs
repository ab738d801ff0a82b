/*
 * Base for per-mode block managers. It owns one parent transform, and every block and prop sits
 * under it at local (column * blockSize.x, row * blockSize.y); moving this parent down one block
 * height per turn is how the board advances. CreateEntityByInfo turns a type code into a concrete
 * entity and files it in the block or prop list. Area damage goes through HitBlocks by row and
 * column ranges. Block deaths come back through Deal2BlockCrashed, which raises onAllBlockCrashed
 * once per clear. The gameplay methods are empty defaults for a subclass to fill in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 方块管理类的基类：棋盘几何、方块与道具的创建、下移与击打。
/// 行自下而上计数，相对父节点；父节点每回合下移一行，行号减去下移次数即屏幕行：
/// 屏幕行0是视野最下一行，-1越过视野下沿碰到失败线
/// </summary>
public class BaseBlockMgr : WLogic
{
    #region 变量
    protected int _key;
    protected GamingScene _gamingScene;
    protected Transform _blocksTf;
    protected bool _isReady;
    /// <summary>
    /// Read as a flag through isCanRevive: any value above zero allows a revive.
    /// </summary>
    protected int _isCanRevive;
    protected int _presentScore;
    protected int _presentHighestNum;
    protected int _parentDownCounter;
    protected List<BaseBlock> _allBlocksEntityList = new List<BaseBlock>();
    protected List<BaseProp> _allPropsEntityList = new List<BaseProp>();
    /// <summary>
    /// 本次清屏已通知过
    /// </summary>
    private bool _isAllCrashed;
    #endregion

    #region 事件机制
    public event Action<int> onAllBlockCrashed;
    public event Action<int, string> onChangeConfig;
    public event Action onDeadWarning;
    public event Action onClosedDeadWarning;
    public event Action<int, float> onChangeScore;
    #endregion

    #region 公有参数
    public int key { get { return _key; } }
    public bool isReady { get { return _isReady; } }
    public bool isCanRevive { get { return _isCanRevive > 0; } }
    public int presentScore { get { return _presentScore; } }
    /// <summary>
    /// Reports the number of downward moves, which is also the offset between parent rows and
    /// screen rows.
    /// </summary>
    public int precentLevel { get { return _parentDownCounter; } }
    public int presentHighestNum { get { return _presentHighestNum; } }
    public Transform blocksTf { get { return _blocksTf; } }
    public GamingScene gamingScene { get { return _gamingScene; } }
    public Vector2 blockSize { get { return _gamingScene.sceneLoader.sceneRowData.blockSize; } }
    public int maxContentColumn { get { return _gamingScene.sceneLoader.sceneRowData.maxContentColumn; } }
    public int maxContentRow { get { return _gamingScene.gamingCamera.verticalMaxNum; } }
    /// <summary>
    /// 父节点原位：第0列居中对齐，第0行是视野最下一行
    /// </summary>
    public Vector3 parentDefaultPos
    {
        get
        {
            // Example: 7 columns of width 0.8 give x = -2.4, so columns 0..6 span -2.4..2.4; block
            // height 0.8 and view height 10 give y = -4.6, half a block above the bottom edge.
            return new Vector3(-(maxContentColumn - 1) * blockSize.x / 2f, (blockSize.y - _gamingScene.gamingCamera.view_Rect.height) / 2f, 0);
        }
    }
    #endregion

    public BaseBlockMgr(Transform parent, GamingScene scene, BlockMgrType type, int key)
    {
        _gamingScene = scene;
        _key = key;
        _blocksTf = new GameObject("BlocksParent").transform;
        _blocksTf.SetParent(parent, false);
        // Set in world space after parenting, so the board starts at its default position whatever
        // the parent's offset.
        _blocksTf.position = parentDefaultPos;
    }

    #region 实体
    /// <summary>
    /// 在 row 行 column 列创建该类型的方块或道具（0为空）
    /// </summary>
    public void CreateEntityByInfo(int type, int number, int row, int column, GamingScene scene)
    {
        BounceEntity entity;
        switch (type)
        {
            case 1: entity = new SquareBlock(number, row, column, this, scene); break;
            case 3: entity = new TriangleBL(number, row, column, this, scene); break;
            case 4: entity = new TriangleBR(number, row, column, this, scene); break;
            case 5: entity = new TriangleTR(number, row, column, this, scene); break;
            case 6: entity = new TriangleTL(number, row, column, this, scene); break;
            case 7: entity = new ColumnBoomBlock(number, row, column, this, scene); break;
            case 8: entity = new DoubleBoomBlock(number, row, column, this, scene); break;
            case 9: entity = new RoundBoomBlock(number, row, column, this, scene); break;
            case 10: entity = new RowBoomBlock(number, row, column, this, scene); break;
            case 21: entity = new AddBallProp(row, column, scene); break;
            default: return;
        }
        entity.transform.SetParent(_blocksTf, false);
        // Local position inside the parent, so later downward moves carry the entity along.
        entity.transform.localPosition = new Vector3(column * blockSize.x, row * blockSize.y, 0);
        if (entity is BaseBlock)
        {
            _allBlocksEntityList.Add((BaseBlock)entity);
            // A new block means the next clear must be reported again.
            _isAllCrashed = false;
        }
        else
        {
            _allPropsEntityList.Add((BaseProp)entity);
        }
    }

    public T GetEntityByTransform<T>(Transform tf) where T : BounceEntity
    {
        // Blocks are searched before props; the result is null when nothing matches or T does not
        // fit.
        BounceEntity entity = _allBlocksEntityList.Find(b => b.transform == tf);
        if (entity == null)
        {
            entity = _allPropsEntityList.Find(p => p.transform == tf);
        }
        return entity as T;
    }

    public bool IsAllBlockCrashed()
    {
        // An empty list also counts as cleared.
        return _allBlocksEntityList.TrueForAll(b => b.isDestroyed);
    }

    /// <summary>
    /// 方块死亡后调用：清屏时通知一次
    /// </summary>
    public void Deal2BlockCrashed()
    {
        if (!_isAllCrashed && IsAllBlockCrashed())
        {
            _isAllCrashed = true;
            if (onAllBlockCrashed != null)
            {
                onAllBlockCrashed(_presentScore);
            }
        }
    }

    public void DestoryAllBlocksEntity(bool showEffect = false)
    {
        foreach (BaseBlock block in _allBlocksEntityList)
        {
            // Blocks that already died are skipped; the list is emptied afterwards either way.
            if (!block.isDestroyed)
            {
                if (showEffect)
                {
                    block.ShowHitEffect();
                }
                block.DoDestroy();
            }
        }
        _allBlocksEntityList.Clear();
    }

    public void DestoryAllPropsEntity(bool showEffect = false)
    {
        foreach (BaseProp prop in _allPropsEntityList)
        {
            if (!prop.isDestroyed)
            {
                if (showEffect)
                {
                    prop.ShowNormalDeadEffect();
                }
                prop.DoDestroy();
            }
        }
        _allPropsEntityList.Clear();
    }

    public void ResetBlocksParentTF()
    {
        _blocksTf.position = parentDefaultPos;
    }
    #endregion

    #region 下移
    /// <summary>
    /// 父节点下移一行
    /// </summary>
    protected void MoveBlocksDownOneLine()
    {
        // Each call lowers the parent one block height and counts the move, so screen row = row -
        // _parentDownCounter.
        _blocksTf.position -= new Vector3(0, blockSize.y, 0);
        _parentDownCounter++;
        Deal2ParentTFMoved();
    }

    /// <summary>
    /// 下移完成：最下一行有方块时发出死亡警告，没有时解除
    /// </summary>
    protected virtual void Deal2ParentTFMoved()
    {
        _isReady = true;
        // Example: a living block at row 3 after 3 moves is at screen row 0 and triggers the
        // warning.
        bool isDanger = _allBlocksEntityList.Exists(b => !b.isDestroyed && b.row - _parentDownCounter <= 0);
        // The warning or its close is raised on every move, not only when the danger state
        // changes.
        if (isDanger && onDeadWarning != null)
        {
            onDeadWarning();
        }
        else if (!isDanger && onClosedDeadWarning != null)
        {
            onClosedDeadWarning();
        }
    }
    #endregion

    #region 击打
    public void HitBlocksByRow(int row, int damage, bool isCrashed)
    {
        // MinValue and MaxValue leave the column range unbounded. Rows here are parent-relative,
        // not screen rows.
        HitBlocks(row, row, int.MinValue, int.MaxValue, damage, isCrashed);
    }

    public void HitBlocksByRow(int row, int minColumn, int maxColumn, int damage, bool isCrashed)
    {
        HitBlocks(row, row, minColumn, maxColumn, damage, isCrashed);
    }

    public void HitBlocksByColumn(int column, int damage, bool isCrashed)
    {
        HitBlocks(int.MinValue, int.MaxValue, column, column, damage, isCrashed);
    }

    public void HitBlocksByColumn(int column, int minRow, int maxRow, int damage, bool isCrashed)
    {
        HitBlocks(minRow, maxRow, column, column, damage, isCrashed);
    }

    public void HitAllBlocks(int damage, bool isCrashed)
    {
        HitBlocks(int.MinValue, int.MaxValue, int.MinValue, int.MaxValue, damage, isCrashed);
    }

    /// <summary>
    /// 每个方块按比例减少数字，至少减1
    /// </summary>
    public void HitAllBlocks(float percent)
    {
        for (int i = 0; i < _allBlocksEntityList.Count; i++)
        {
            BaseBlock block = _allBlocksEntityList[i];
            // Example: number 7 at 0.3 loses (int)2.1 = 2; number 2 loses (int)0.6 = 0, raised to
            // 1.
            block.Hit(Mathf.Max(1, (int)(block.number * percent)), false);
        }
    }

    /// <summary>
    /// 击打区域内活着的方块（连锁爆炸会重入，列表在此期间不增删）
    /// </summary>
    private void HitBlocks(int minRow, int maxRow, int minColumn, int maxColumn, int damage, bool isCrashed)
    {
        for (int i = 0; i < _allBlocksEntityList.Count; i++)
        {
            BaseBlock block = _allBlocksEntityList[i];
            if (block.row >= minRow && block.row <= maxRow && block.column >= minColumn && block.column <= maxColumn)
            {
                // Dead blocks stay in the list until cleared, but Hit returns early for them.
                block.Hit(damage, isCrashed);
            }
        }
    }
    #endregion

    #region 消息
    protected void OnChangeScore(int score, float percent)
    {
        if (onChangeScore != null)
        {
            onChangeScore(score, percent);
        }
    }

    /// <summary>
    /// 剩余未出现的行
    /// </summary>
    protected void OnChangeConfig(int num)
    {
        if (onChangeConfig != null)
        {
            // The same count is sent as a number and as its text.
            onChangeConfig(num, num.ToString());
        }
    }
    #endregion

    #region 玩法重写
    public virtual int RestartGame()
    {
        return 0;
    }

    public virtual void CreateBlocksFromData()
    {
    }

    public virtual void CreateNextLineBlocks()
    {
    }

    public virtual void CalculateCrashedScore(int score, Vector3 position, bool isReset = false)
    {
    }

    public virtual void RecieveMessageFromOthers(int type, string message)
    {
    }

    public virtual bool Deal2EndOfTurn(int key, out bool isGameFinished)
    {
        isGameFinished = false;
        return false;
    }

    public virtual bool Deal2ReviveGame(Transform transform, out bool isGameFinished)
    {
        isGameFinished = false;
        return false;
    }

    public virtual void Deal2FinishedGame()
    {
    }

    public virtual void Deal2FailedGame()
    {
    }

    public virtual void Deal2BackLastStep(out int ballCount, out int tempBallCount, out float positionX)
    {
        ballCount = 0;
        tempBallCount = 0;
        positionX = 0;
    }

    public virtual void Deal2ClearAllMsg(bool showEffect = false)
    {
        // Blocks and props are destroyed before the parent returns to its default position.
        DestoryAllBlocksEntity(showEffect);
        DestoryAllPropsEntity(showEffect);
        ResetBlocksParentTF();
    }

    public virtual void Deal2SaveGameProcess()
    {
    }

    public virtual void Deal2UpdateGameUIInfo()
    {
    }

    public virtual bool Deal2JudgeGameFinished()
    {
        // By default the game is finished once every block is destroyed, which includes a board
        // with no blocks.
        return IsAllBlockCrashed();
    }
    #endregion

    public override void DoDestroy()
    {
        DestoryAllBlocksEntity();
        DestoryAllPropsEntity();
        if (_blocksTf != null)
        {
            // The parent is destroyed only after every entity under it has been destroyed through
            // its own DoDestroy.
            UnityEngine.Object.Destroy(_blocksTf.gameObject);
        }
        base.DoDestroy();
    }
}
