/*
 * A state that runs a scene loader. Enter casts its argument to LoadingStateArgs and calls
 * loader.Load. When loading reports success, it enters nextState with nextStateArgs, then calls
 * onLoaded with the result.
 */
using System;

/// <summary>
/// 加载状态参数
/// </summary>
public class LoadingStateArgs
{
    public WSceneLoader loader;
    public object[] loaderArgs;
    public Type nextState;
    public object nextStateArgs;
    public Action<bool> onLoaded;

    public LoadingStateArgs(WSceneLoader loader, object[] loaderArgs, Type nextState, object nextStateArgs, Action<bool> onLoaded)
    {
        this.loader = loader;
        this.loaderArgs = loaderArgs;
        this.nextState = nextState;
        this.nextStateArgs = nextStateArgs;
        this.onLoaded = onLoaded;
    }
}

/// <summary>
/// 加载状态：加载器加载完成后进入下一个状态，再回调
/// </summary>
public class WLoadingState : WState
{
    public override void Enter(object args)
    {
        base.Enter(args);
        // This is a direct cast, so args must be a LoadingStateArgs; another type throws here, and
        // null fails on the next line.
        LoadingStateArgs loadingArgs = (LoadingStateArgs)args;
        loadingArgs.loader.Load(loadingArgs.loaderArgs, (bool isSuccess) =>
        {
            // On failure, or with no nextState, the machine stays in this loading state and only
            // onLoaded runs.
            if (isSuccess && loadingArgs.nextState != null)
            {
                WEntry.instance.gameMachine.Enter(loadingArgs.nextState, loadingArgs.nextStateArgs);
            }
            if (loadingArgs.onLoaded != null)
            {
                loadingArgs.onLoaded(isSuccess);
            }
        });
    }
}
