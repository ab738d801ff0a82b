/*
 * GameScene keeps the loader that entered it and at most one camera, which DoClean destroys.
 * GameSceneManager forwards each update callback to the current scene and cleans the previous
 * scene whenever the current one is replaced. MainSceneLoader finds the scene row from the
 * EnumLevel key, installs the scene as current, enters it and reports the result to the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameConfig;

/// <summary>
/// 场景基类：由加载器进入，由场景管理器每帧驱动
/// </summary>
public class GameScene : WLogic
{
    #region 变量
    protected WSceneLoader _sceneLoader;
    /// <summary>
    /// GetCamera 创建的相机（只创建一次）
    /// </summary>
    protected WCamera _camera;
    /// <summary>
    /// 场景中的效果
    /// </summary>
    protected List<WEffect> _allEffectEntity = new List<WEffect>();
    #endregion

    public WSceneLoader sceneLoader { get { return _sceneLoader; } }

    /// <summary>
    /// 进入场景，加载器需已给出场景配置行
    /// </summary>
    public virtual bool Enter(WSceneLoader loader)
    {
        _sceneLoader = loader;
        // The loader is kept even when entry fails; the result is false if the loader or its row
        // is missing.
        return loader != null && loader.sceneRowData != null;
    }

    /// <summary>
    /// 获取场景相机，首次调用时以 (场景, null) 创建
    /// </summary>
    public T GetCamera<T>() where T : WCamera
    {
        if (_camera == null)
        {
            // Built through reflection with the arguments (this, null), so T needs a matching
            // constructor. A later call with a different T returns the first camera cast to T,
            // which is null if the types do not match.
            _camera = (T)Activator.CreateInstance(typeof(T), this, null);
        }
        return _camera as T;
    }

    /// <summary>
    /// 离开场景时清理，销毁相机
    /// </summary>
    public virtual void DoClean()
    {
        if (_camera != null && !_camera.isDestroyed)
        {
            _camera.DoDestroy();
        }
        // Cleared so the next GetCamera builds a new camera.
        _camera = null;
    }
}

/// <summary>
/// 场景管理器：驱动当前场景，切换场景时清理上一个
/// </summary>
public class GameSceneManager : WManager
{
    private GameScene _currentScene;

    public GameScene currentScene
    {
        get { return _currentScene; }
        set
        {
            // The old scene is cleaned before it is replaced. Assigning the same scene again also
            // cleans it.
            if (_currentScene != null)
            {
                _currentScene.DoClean();
            }
            _currentScene = value;
        }
    }

    public override void DoUpdate()
    {
        if (_currentScene != null)
        {
            _currentScene.DoUpdate();
        }
    }

    public override void DoFixedUpdate()
    {
        if (_currentScene != null)
        {
            _currentScene.DoFixedUpdate();
        }
    }

    public override void DoLateUpdate()
    {
        if (_currentScene != null)
        {
            _currentScene.DoLateUpdate();
        }
    }

    public override void DoOnGUI()
    {
        if (_currentScene != null)
        {
            _currentScene.DoOnGUI();
        }
    }
}

/// <summary>
/// 主加载器：参数 { GameScene 场景, EnumLevel 关卡 }
/// </summary>
public class MainSceneLoader : WSceneLoader
{
    public override void Load(object[] args, Action<bool> onLoaded)
    {
        GameScene scene = (GameScene)args[0];
        // args[1] is unboxed as an EnumLevel and used as the int row key; for example, HomeLevel
        // looks up row 10001.
        _sceneRowData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<SceneSheetData>().GetRowData((int)(EnumLevel)args[1]);
        bool isSuccess = false;
        // If the row is missing, the current scene is left unchanged and the callback receives
        // false.
        if (_sceneRowData != null)
        {
            //先清理上一个场景，再进入新场景
            WEntry.instance.GetManager<GameSceneManager>().currentScene = scene;
            isSuccess = scene.Enter(this);
        }
        if (onLoaded != null)
        {
            onLoaded(isSuccess);
        }
    }
}

/// <summary>
/// 游戏中状态
/// </summary>
public class GamingState : WState
{
}
