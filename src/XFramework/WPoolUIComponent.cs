/*
 * Reuses UI element instances per prefab name through a static pool shared by all instances, which
 * lasts as long as the class. The constructor pops a pooled object and reparents it, or
 * instantiates Resources/UI/prefabName. DoDestroy hides and detaches the object and pushes it back
 * for the next constructor with the same name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 池化的 UI 组件：视图 Resources/UI/prefabName，销毁时回收到池中复用
/// </summary>
public class WPoolUIComponent : WLogic
{
    #region 变量属性
    private static Dictionary<string, Stack<GameObject>> _poolDict = new Dictionary<string, Stack<GameObject>>();

    private string _prefabName;
    private GameObject _gameObject;

    public GameObject gameObject { get { return _gameObject; } }
    public RectTransform rectTf { get { return _gameObject.transform as RectTransform; } }
    #endregion

    public WPoolUIComponent(string prefabName, Transform parent)
    {
        _prefabName = prefabName;
        Stack<GameObject> pool;
        // The stack is created on first use, so DoDestroy's lookup by prefab name finds one.
        if (!_poolDict.TryGetValue(prefabName, out pool))
        {
            pool = new Stack<GameObject>();
            _poolDict.Add(prefabName, pool);
        }
        // 跳过已被场景销毁的对象
        while (pool.Count > 0 && _gameObject == null)
        {
            // Unity's == null is true for destroyed objects, so a popped object that was destroyed
            // elsewhere keeps the loop going to the next one.
            _gameObject = pool.Pop();
        }
        if (_gameObject != null)
        {
            _gameObject.transform.SetParent(parent, false);
            _gameObject.SetActive(true);
        }
        else
        {
            _gameObject = Object.Instantiate(Resources.Load<GameObject>("UI/" + prefabName), parent, false);
        }
    }

    public T GetComponentInNode<T>(string nodeName) where T : Component
    {
        Transform node = WTools.FindNode(_gameObject.transform, nodeName);
        return node != null ? node.GetComponent<T>() : null;
    }

    /// <summary>
    /// 隐藏并回收到池中
    /// </summary>
    public override void DoDestroy()
    {
        // The _isDestroyed check stops a second DoDestroy from pushing the same object twice.
        if (!_isDestroyed && _gameObject != null)
        {
            _gameObject.SetActive(false);
            // Detached, so destroying its former parent no longer takes the pooled object with it.
            _gameObject.transform.SetParent(null, false);
            _poolDict[_prefabName].Push(_gameObject);
        }
        base.DoDestroy();
    }
}
