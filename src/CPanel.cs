/*
 * Base class for this game's UI panels, built on WPanel. It caches the panel's RectTransform on
 * start and sends the Android back key to OnPressBack, but only for the panel on top. After any
 * panel closes, it calls ShowIcon on HomePanel or OverPanel if that panel is now on top.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class CPanel : WPanel
{
    #region 变量属性
    private Animator _animator_panel;

    public Animator aimator_panel { get { return _animator_panel; } }
    private RectTransform _myRectTf;
    public RectTransform myRectTf { get { return _myRectTf; } }
    #endregion
    #region 变量
    public List<Transform> _UIEfectList = new List<Transform>();
    public List<WEffect> _WEffectList = new List<WEffect>();
    #endregion
    public CPanel(string prefabName)
        : base(prefabName, int.MinValue)
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        // The node is looked up by the prefab name, so myRectTf stays null until DoStart has run.
        _myRectTf = this.GetComponentInNode<RectTransform>(prefabName);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
    }

    public override void Close(bool direct = false)
    {
        base.Close(direct);
    }

    protected override void Closed()
    {
        base.Closed();
        // This runs after base.Closed. The is-tests stop HomePanel or OverPanel from calling
        // ShowIcon on itself while it is the panel closing.
        if (WEntry.instance.GetManager<GameUIManager>().IsPanelOnTop<HomePanel>(false) && !(this is HomePanel))
        {
            WEntry.instance.GetManager<GameUIManager>().GetPanel<HomePanel>().ShowIcon();
        }
        if (WEntry.instance.GetManager<GameUIManager>().IsPanelOnTop<OverPanel>(false) && !(this is OverPanel))
        {
            WEntry.instance.GetManager<GameUIManager>().GetPanel<OverPanel>().ShowIcon();
        }
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        // All three conditions must hold, so one back press on Android reaches only the topmost
        // panel and never a panel underneath it.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape) && WEntry.instance.GetManager<GameUIManager>().IsPanelOnTop(this, false))
        {
            OnPressBack();
        }
    }
    #region 按钮事件
    /// <summary>
    /// The default only logs the prefab name; a panel needs an override to react to the back key.
    /// </summary>
    protected virtual void OnPressBack()
    {
        Debug.Log("响应返回事件按钮的panel是 " + prefabName);
    }
    #endregion
}
