/*
 * Base for pickups on the grid. It loads its view from the EntityRowData found by rowKey, attaches
 * a trigger forwarder, and passes trigger entries to OnTriggerEnter2D only while the prop is not
 * destroyed, so a prop that destroys itself on first contact ignores later ones.
 * ShowNormalDeadEffect and UpdateRowState are empty hooks for subclasses.
 */
using UnityEngine;

/// <summary>
/// 道具：触发器（层14，不在瞄准射线的层里），被小球穿过时生效
/// </summary>
public class BaseProp : BounceEntity
{
    protected EntityRowData _rowData;
    protected int _entityType;

    public EntityRowData rowData { get { return _rowData; } }
    public int entityType { get { return _entityType; } }

    public BaseProp(int rowKey, int row, int column, int entityType, GamingScene scene) : base(row, column, scene)
    {
        _entityType = entityType;
        // The sheet row must exist before LoadGameObject, since its resPath selects the view.
        _rowData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<EntitySheetData>().GetRowData(rowKey);
        LoadGameObject(_rowData.resPath, false);
    }

    protected override void InitGameObject()
    {
        base.InitGameObject();
        loadGameobject.AddComponent<Trigger2DDivertor>().onTriggerEnter2D += Deal2TriggerEnter2D;
    }

    private void Deal2TriggerEnter2D(Collider2D obj)
    {
        //同一步里多个触发只生效一次
        if (!isDestroyed)
        {
            OnTriggerEnter2D(obj);
        }
    }

    protected virtual void OnTriggerEnter2D(Collider2D obj)
    {
    }

    public virtual void ShowNormalDeadEffect()
    {
    }

    /// <summary>
    /// 每回合方块下移前调用
    /// </summary>
    public virtual void UpdateRowState()
    {
    }
}
