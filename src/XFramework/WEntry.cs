/*
 * Scene entry point: Awake stores this component in a static field. GetManager and GetLogic return
 * the first stored object assignable to the requested type, creating and keeping one on first
 * request. Unity's Update, FixedUpdate, LateUpdate and OnGUI forward to every manager in creation
 * order, and Update then ticks the game state machine. Logic objects are only stored, never ticked
 * from here.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 游戏入口：保存各个管理器和逻辑（每种一个，首次获取时创建），驱动管理器和状态机
/// </summary>
public class WEntry : MonoBehaviour
{
    #region 变量属性
    public static WEntry instance;

    private List<WManager> _managerList = new List<WManager>();
    private List<object> _logicList = new List<object>();
    private WStateMachine _gameMachine = new WStateMachine();

    public WStateMachine gameMachine { get { return _gameMachine; } }
    #endregion

    #region 获取管理器和逻辑
    /// <summary>
    /// 获取管理器，按基类获取时返回已保存的子类
    /// </summary>
    public T GetManager<T>() where T : WManager, new()
    {
        for (int i = 0; i < _managerList.Count; i++)
        {
            T kept = _managerList[i] as T;
            if (kept != null)
            {
                return kept;
            }
        }
        T manager = new T();
        _managerList.Add(manager);
        // Added to the list before Initialize, so a manager that asks for its own type during
        // Initialize gets this instance rather than a second one.
        manager.Initialize();
        return manager;
    }

    /// <summary>
    /// 获取逻辑，按基类获取时返回已保存的子类
    /// </summary>
    public T GetLogic<T>() where T : class, new()
    {
        for (int i = 0; i < _logicList.Count; i++)
        {
            T kept = _logicList[i] as T;
            if (kept != null)
            {
                return kept;
            }
        }
        T logic = new T();
        _logicList.Add(logic);
        return logic;
    }
    #endregion

    #region Unity 消息
    protected virtual void Awake()
    {
        // Code everywhere reaches managers and logic through this field, so it is only usable once
        // this Awake has run.
        instance = this;
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
        for (int i = 0; i < _managerList.Count; i++)
        {
            _managerList[i].DoUpdate();
        }
        // The state machine updates after all managers in the same frame.
        _gameMachine.DoUpdate();
    }

    protected virtual void FixedUpdate()
    {
        for (int i = 0; i < _managerList.Count; i++)
        {
            _managerList[i].DoFixedUpdate();
        }
    }

    protected virtual void LateUpdate()
    {
        for (int i = 0; i < _managerList.Count; i++)
        {
            _managerList[i].DoLateUpdate();
        }
    }

    protected virtual void OnGUI()
    {
        for (int i = 0; i < _managerList.Count; i++)
        {
            _managerList[i].DoOnGUI();
        }
    }
    #endregion
}
