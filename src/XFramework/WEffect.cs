/*
 * Spawns an effect from the Effect sheet row for a key, under an optional parent. It counts the
 * row's life down in DoUpdate, which the owner must call each frame. When life reaches zero it
 * destroys the instance and calls onEnd with itself.
 */
using System;
using UnityEngine;

/// <summary>
/// 特效：按特效表加载视图，寿命结束后销毁
/// </summary>
public class WEffect : WLogic
{
    #region 变量属性
    private GameObject _gameObject;
    private float _life;
    private Action<WEffect> _onEnd;

    public Transform transform { get { return _gameObject.transform; } }
    #endregion

    public WEffect(int key)
        : this(key, null, null)
    {
    }

    public WEffect(int key, Transform parent, Action<WEffect> onEnd)
    {
        _onEnd = onEnd;
        EffectRowData rowData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<EffectSheetData>().GetRowData(key);
        GameObject prefab = rowData != null ? Resources.Load<GameObject>(rowData.resPath) : null;
        if (prefab != null)
        {
            _life = rowData.life;
            _gameObject = UnityEngine.Object.Instantiate(prefab, parent, false);
        }
        else
        {
            Debug.LogWarning("WEffect 缺少特效 " + key);
            _gameObject = new GameObject("effect_" + key);
            _gameObject.transform.SetParent(parent, false);
        }
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        _life -= Time.deltaTime;
        if (_life <= 0)
        {
            DoDestroy();
        }
    }

    public override void DoDestroy()
    {
        if (_gameObject != null)
        {
            UnityEngine.Object.Destroy(_gameObject);
        }
        base.DoDestroy();
        // onEnd runs after the object is destroyed and isDestroyed is set, so the owner can drop
        // its reference there.
        if (_onEnd != null)
        {
            _onEnd(this);
        }
    }
}
