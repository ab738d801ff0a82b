/*
 * Common base for the bounce entities: grid row and column, owning scene, and the GameObject view.
 * LoadGameObject instantiates a prefab from Resources, or creates an empty GameObject named after
 * the path when no prefab is found, then calls InitGameObject so subclasses can fetch components.
 * DoDestroy destroys the view before the base cleanup.
 */
using UnityEngine;

/// <summary>
/// 弹球场景中的实体基类（方块、道具、小球、瞄准线）：所在行列、所属场景与加载的视图
/// </summary>
public class BounceEntity : WLogic
{
    #region 变量
    protected GameScene _ownerScene;
    protected int _row;
    protected int _column;
    protected GameObject _loadGameobject;
    #endregion

    #region 公有参数
    public GameScene ownerScene { get { return _ownerScene; } }
    /// <summary>
    /// 相对方块父节点的行（自下而上）
    /// </summary>
    public int row { get { return _row; } }
    public int column { get { return _column; } }
    public GameObject loadGameobject { get { return _loadGameobject; } }
    /// <summary>
    /// Null until a view is loaded, and after Destroy Unity's null check also makes this return
    /// null.
    /// </summary>
    public Transform transform { get { return _loadGameobject != null ? _loadGameobject.transform : null; } }
    #endregion

    public BounceEntity(int row, int column, GameScene scene)
    {
        _row = row;
        _column = column;
        _ownerScene = scene;
    }

    /// <summary>
    /// 加载视图（Resources 下的路径）后调用 InitGameObject；这里总是立即加载
    /// </summary>
    protected void LoadGameObject(string resPath, bool isAsync)
    {
        GameObject prefab = Resources.Load<GameObject>(resPath);
        _loadGameobject = prefab != null ? Object.Instantiate(prefab) : new GameObject(resPath);
        // Subclasses rely on this call happening inside their own constructor, before any field
        // set after LoadGameObject.
        InitGameObject();
    }

    protected virtual void InitGameObject()
    {
    }

    public override void DoDestroy()
    {
        if (_loadGameobject != null)
        {
            Object.Destroy(_loadGameobject);
        }
        base.DoDestroy();
    }
}
