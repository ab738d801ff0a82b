/*
 * Holds one instance per type registered through AddLogic, keyed by that type, and keeps the open
 * panels in a list whose last entry is the topmost. OpenPanel and ClosePanel first move a panel
 * into or out of that list, then let the panel run its own open or close. DoUpdate ticks only
 * panels still in the list. uiRoot is null until Initialize builds the overlay canvas.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UI 管理器：注册面板，按栈打开和关闭，只更新打开的面板
/// </summary>
public class WUIManager : WManager
{
    #region 变量属性
    protected Dictionary<Type, WLogic> _logicDict = new Dictionary<Type, WLogic>();
    /// <summary>
    /// 打开的面板，末尾为最上层
    /// </summary>
    protected List<WPanel> _openList = new List<WPanel>();
    private Transform _uiRoot;
    public Transform uiRoot { get { return _uiRoot; } }
    #endregion

    public override void Initialize()
    {
        base.Initialize();
        GameObject canvasObj = new GameObject("UICanvas", typeof(RectTransform));
        canvasObj.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
        _uiRoot = canvasObj.transform;
    }

    /// <summary>
    /// 注册面板
    /// </summary>
    public void AddLogic<T>() where T : WLogic, new()
    {
        T logic = new T();
        WPanel panel = logic as WPanel;
        if (panel != null)
        {
            panel._uiManager = this;
        }
        _logicDict[typeof(T)] = logic;
    }

    public T GetPanel<T>() where T : WPanel
    {
        WLogic logic;
        _logicDict.TryGetValue(typeof(T), out logic);
        return logic as T;
    }

    #region 打开关闭
    public void OpenPanel<T>(bool direct = false, Action<WPanel> onOpened = null, params object[] args) where T : WPanel
    {
        // T must have been registered through AddLogic; otherwise GetPanel gives null and the
        // PreLoad call throws.
        WPanel panel = GetPanel<T>();
        panel.PreLoad(null);
        // Remove then Add moves an already open panel to the top rather than listing it twice:
        // with [A, B] open, opening A gives [B, A].
        _openList.Remove(panel);
        _openList.Add(panel);
        panel.Deal2Open(direct, args, onOpened);
    }

    public void ClosePanel<T>(bool direct = false, Action<WPanel> onClosed = null) where T : WPanel
    {
        ClosePanel(typeof(T), direct, onClosed);
    }

    /// <summary>
    /// 关闭面板后回调（面板未打开时也回调）
    /// </summary>
    public void ClosePanel(Type type, bool direct = false, Action<WPanel> onClosed = null)
    {
        WLogic logic;
        _logicDict.TryGetValue(type, out logic);
        WPanel panel = logic as WPanel;
        // A type never registered, or one that is not a panel, returns here without this method
        // calling onClosed.
        if (panel == null)
        {
            return;
        }
        _openList.Remove(panel);
        panel.Deal2Close(direct, onClosed);
    }
    #endregion

    #region 栈顶判断
    public bool IsPanelOnTop<T>(bool includeClosing) where T : WPanel
    {
        return IsPanelOnTop(GetPanel<T>(), includeClosing);
    }

    /// <summary>
    /// 面板是否在打开栈的最上层；includeClosing：关闭中的面板也算（此处关闭立即完成，没有关闭中的面板）
    /// </summary>
    public bool IsPanelOnTop(WPanel panel, bool includeClosing)
    {
        return panel != null && _openList.Count > 0 && _openList[_openList.Count - 1] == panel;
    }
    #endregion

    public override void DoUpdate()
    {
        base.DoUpdate();
        // The snapshot lets a panel's DoUpdate open or close panels. The Contains check skips any
        // panel closed earlier in the same pass, and panels opened during the pass wait for the
        // next call.
        WPanel[] panels = _openList.ToArray();
        for (int i = 0; i < panels.Length; i++)
        {
            if (_openList.Contains(panels[i]))
            {
                panels[i].DoUpdate();
            }
        }
    }
}
