/*
 * A block with a number. Its constructor finds its EntityRowData by rowKey, loads the view, and
 * builds the number UI; InitGameObject attaches a collision forwarder. A collision from a ball
 * layer plays the hit sound, shows the hit effect and takes one point through Hit, and the manager
 * also calls Hit for area damage. When the number reaches zero or below, or a hit is marked
 * crashed, the block is flagged dead, scores and destroys itself through the overridable
 * Deal2DeadAndCalScore, and then tells the manager so a cleared board can be detected.
 */
using UnityEngine;

/// <summary>
/// 带数字的方块：每被小球碰一次数字减一，减到0时死亡并计分
/// </summary>
public class BaseBlock : BounceEntity
{
    #region 变量
    protected int _number;
    protected int _entityType;
    protected BaseBlockMgr _blockMgr;
    protected EntityRowData _rowData;
    protected BlockUIComponent _uiInfo;
    protected SpriteRenderer _spriteRenderer;
    /// <summary>
    /// 死亡流程中不再受击
    /// </summary>
    private bool _isDead;
    #endregion

    #region 公有参数
    public int number { get { return _number; } }
    public int entityType { get { return _entityType; } }
    public BlockUIComponent uiInfo { get { return _uiInfo; } }
    #endregion

    public BaseBlock(int number, int row, int column, int entityType, BaseBlockMgr blockMgr, GameScene scene, int rowKey) : base(row, column, scene)
    {
        _number = number;
        _entityType = entityType;
        _blockMgr = blockMgr;
        _rowData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<EntitySheetData>().GetRowData(rowKey);
        LoadGameObject(_rowData.resPath, false);
        _uiInfo = new BlockUIComponent(this);
    }

    protected override void InitGameObject()
    {
        base.InitGameObject();
        _spriteRenderer = loadGameobject.GetComponent<SpriteRenderer>();
        loadGameobject.AddComponent<Collision2DDivertor>().onCollisionEnter2D += OnCollisionEnter2D;
    }

    /// <summary>
    /// 小球（层12、13、15）碰撞：音效、特效，数字减一
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        int layer = collision.gameObject.layer;
        // Layer 15 counts as a ball hit too; the view's own collisions from other layers are
        // ignored.
        if ((layer == 12 || layer == 13 || layer == 15) && !_isDead && !isDestroyed)
        {
            WEntry.instance.GetManager<WAudioManager>().Play(_rowData.hitaudio);
            ShowHitEffect();
            Hit(1, false);
        }
    }

    public void ShowHitEffect()
    {
        WEffect effect = new WEffect(_rowData.hiteffect);
        effect.transform.position = transform.position;
        ((GamingScene)ownerScene).AddEffect(effect);
    }

    /// <summary>
    /// 受击：isCrashed 直接死亡，否则数字减 damage
    /// </summary>
    public void Hit(int damage, bool isCrashed)
    {
        if (_isDead || isDestroyed)
        {
            return;
        }
        // Damage may overshoot: number 3 with damage 5 gives -2, which still counts as dead.
        _number = isCrashed ? 0 : _number - damage;
        if (_number > 0)
        {
            // The label changes only while the block survives.
            _uiInfo.num_text.text = _number.ToString();
            return;
        }
        // The dead flag is set before scoring, so re-entrant hits, such as chain explosions,
        // return early instead of scoring twice.
        _isDead = true;
        Deal2DeadAndCalScore();
        // Runs after Deal2DeadAndCalScore has destroyed the block, so the clear check already sees
        // it as destroyed.
        _blockMgr.Deal2BlockCrashed();
    }

    /// <summary>
    /// 死亡：计分、汇报死亡个数、销毁
    /// </summary>
    protected virtual void Deal2DeadAndCalScore()
    {
        _blockMgr.CalculateCrashedScore(10, transform.position);
        _blockMgr.RecieveMessageFromOthers(1, _entityType.ToString());
        DoDestroy();
    }

    /// <summary>
    /// 按与当前最大数字之比着色：越大越红
    /// </summary>
    public void UpdateBlockColor()
    {
        // Example: highest 20 and number 10 give rate 0.5 and color (0.95, 0.5, 0.3); at rate 1
        // the color is (0.9, 0.2, 0.3).
        float rate = _blockMgr.presentHighestNum > 0 ? _number / (float)_blockMgr.presentHighestNum : 0;
        _spriteRenderer.color = new Color(1f - 0.1f * rate, 0.8f - 0.6f * rate, 0.3f);
    }

    public override void DoDestroy()
    {
        //先把数字回收到池里，再销毁视图
        if (_uiInfo != null && !_uiInfo.isDestroyed)
        {
            _uiInfo.DoDestroy();
        }
        base.DoDestroy();
    }
}
