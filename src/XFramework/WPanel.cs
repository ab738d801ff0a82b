/*
 * Base panel whose view is the prefab Resources/UI/prefabName. PreLoad instantiates it once under
 * the UI root, inactive, makes sure it has a CanvasGroup, then calls DoStart and UpdateLanguage
 * with the system language. Deal2Open activates the view and calls Open then Opened. Deal2Close
 * calls Close, deactivates the view and calls Closed. GetComponentInNode only works once the view
 * exists, so subclasses bind nodes from DoStart or later.
 */
using System;
using UnityEngine;

/// <summary>
/// 面板基类：视图 Resources/UI/prefabName，由 WUIManager 打开和关闭
/// </summary>
public class WPanel : WLogic
{
    #region 变量属性
    private string _prefabName;
    private GameObject _gameobject;
    private CanvasGroup _canvasGroup;
    /// <summary>
    /// When null, PreLoad takes the root from the WUIManager obtained through WEntry.
    /// </summary>
    internal WUIManager _uiManager;

    public string prefabName { get { return _prefabName; } }
    public GameObject gameobject { get { return _gameobject; } }
    public CanvasGroup canvasGroup { get { return _canvasGroup; } }
    #endregion

    public WPanel(string prefabName, int order)
    {
        _prefabName = prefabName;
    }

    #region 生命周期
    /// <summary>
    /// 视图加载后调用一次，在此绑定节点
    /// </summary>
    public virtual void DoStart()
    {
    }

    public virtual void UpdateLanguage(SystemLanguage currentLanguage)
    {
    }

    public virtual void Open(bool direct = false, params object[] args)
    {
    }

    protected virtual void Opened()
    {
    }

    public virtual void Close(bool direct = false)
    {
    }

    protected virtual void Closed()
    {
    }

    public override void DoDestroy()
    {
        if (_gameobject != null)
        {
            UnityEngine.Object.Destroy(_gameobject);
        }
        base.DoDestroy();
    }
    #endregion

    #region 加载和打开关闭
    /// <summary>
    /// 只加载视图（一次），不打开
    /// </summary>
    public void PreLoad(Action<WPanel> callBack)
    {
        if (_gameobject == null)
        {
            Transform root = _uiManager != null ? _uiManager.uiRoot : WEntry.instance.GetManager<WUIManager>().uiRoot;
            _gameobject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/" + _prefabName), root, false);
            _gameobject.name = _prefabName;
            // Instantiated inactive, so the panel stays hidden until Deal2Open.
            _gameobject.SetActive(false);
            _canvasGroup = _gameobject.GetComponent<CanvasGroup>();
            if (_canvasGroup == null)
            {
                _canvasGroup = _gameobject.AddComponent<CanvasGroup>();
            }
            // DoStart runs only inside this first load, so node bindings happen once per view.
            DoStart();
            UpdateLanguage(Application.systemLanguage);
        }
        if (callBack != null)
        {
            callBack(this);
        }
    }

    internal void Deal2Open(bool direct, object[] args, Action<WPanel> onOpened)
    {
        // Activated before Open, so subclass Open code runs on an active hierarchy; PreLoad must
        // have run first.
        _gameobject.SetActive(true);
        Open(direct, args);
        Opened();
        if (onOpened != null)
        {
            onOpened(this);
        }
    }

    internal void Deal2Close(bool direct, Action<WPanel> onClosed)
    {
        // A panel whose view never loaded skips the close hooks but still reports through
        // onClosed.
        if (_gameobject != null)
        {
            Close(direct);
            _gameobject.SetActive(false);
            Closed();
        }
        if (onClosed != null)
        {
            onClosed(this);
        }
    }
    #endregion

    /// <summary>
    /// 按名字在面板内（含根节点）查找节点上的组件
    /// </summary>
    public T GetComponentInNode<T>(string nodeName) where T : Component
    {
        // The root itself is checked too, and when names repeat the first match in depth-first
        // order is used.
        Transform node = WTools.FindNode(_gameobject.transform, nodeName);
        return node != null ? node.GetComponent<T>() : null;
    }
}
