/*
 * Base scene loader for subclasses to override. This version loads nothing and reports success
 * only when _sceneRowData is already set.
 */
using System;
using GameConfig;

/// <summary>
/// 场景加载器：子类按参数加载场景并给出场景配置行
/// </summary>
public class WSceneLoader
{
    protected SceneRowData _sceneRowData;
    public SceneRowData sceneRowData { get { return _sceneRowData; } }

    /// <summary>
    /// 加载场景，结束后回调是否成功
    /// </summary>
    public virtual void Load(object[] args, Action<bool> onLoaded)
    {
        if (onLoaded != null)
        {
            onLoaded(_sceneRowData != null);
        }
    }
}
