/*
 * Holds a single current state. Enter exits it, creates the new state by reflection from its type
 * and calls Enter with the args. DoUpdate forwards to the current state each frame.
 */
using System;

/// <summary>
/// 状态机：进入新状态前退出当前状态
/// </summary>
public class WStateMachine
{
    private WState _currentState;

    public void Enter<TState>(object args) where TState : WState, new()
    {
        Enter(typeof(TState), args);
    }

    public void Enter(Type stateType, object args)
    {
        if (_currentState != null)
        {
            _currentState.Exit();
        }
        // A new instance every time, so nothing kept in a state object survives re-entering the
        // same type; the type needs a parameterless constructor.
        _currentState = (WState)Activator.CreateInstance(stateType);
        _currentState.Enter(args);
    }

    public void DoUpdate()
    {
        if (_currentState != null)
        {
            _currentState.DoUpdate();
        }
    }
}

/// <summary>
/// 状态基类
/// </summary>
public class WState
{
    public virtual void Enter(object args)
    {
    }

    public virtual void Exit()
    {
    }

    public virtual void DoUpdate()
    {
    }
}
