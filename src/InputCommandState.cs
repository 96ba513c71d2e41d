using System;
using UnityEngine;

/// <summary>
/// The state of one in-game command. A press shows as Press for the frame it comes in and as Hold
/// after that; a release shows as Release for one frame, then None. Listeners hear every change and
/// every later frame of a hold.
/// </summary>
public class InputCommandState
{
    private EInputState _state = EInputState.None;
    private int _downFrame = -1;
    private bool _isDone;
    private Action<InputCommandState> _onStateChange;

    public InputCommandState(EInGameCommand command)
    {
        InputCommand = command;
    }

    public EInGameCommand InputCommand { get; private set; }

    /// <summary>
    /// None once a handler has used the command with Do, until the next change or hold frame.
    /// </summary>
    public EInputState InputState
    {
        get { return _isDone ? EInputState.None : _state; }
    }

    /// <summary>
    /// Seconds since the command went down; kept through the release.
    /// </summary>
    public float HoldTime { get; private set; }

    /// <summary>
    /// Button or joystick, from the last device package.
    /// </summary>
    public EInputType joystick { get; private set; }

    /// <summary>
    /// The joystick's value, from the last device package.
    /// </summary>
    public float joyValue { get; private set; }

    public void AddStateChangeListoner(Action<InputCommandState> listoner)
    {
        _onStateChange -= listoner;
        _onStateChange += listoner;
    }

    public void RemoveStateChangeListoner(Action<InputCommandState> listoner)
    {
        _onStateChange -= listoner;
    }

    /// <summary>
    /// Keeps the device data of the package that carries this command.
    /// </summary>
    public void SetPackageCmd(PackageCmd package)
    {
        joystick = package.joystick;
        joyValue = package.joyValue;
    }

    /// <summary>
    /// Takes the device's state: Press or Hold puts a command that is up down (Hold without a press
    /// edge), Release lets a command that is down go. Repeats are left to UpdateCommandState.
    /// </summary>
    public void HandleInputMessage(EInputState state)
    {
        bool isDown = _state == EInputState.Press || _state == EInputState.Hold;
        if ((state == EInputState.Press || state == EInputState.Hold) && !isDown)
        {
            _downFrame = Time.frameCount;
            HoldTime = 0f;
            ChangeState(state);
        }
        else if (state == EInputState.Release && isDown)
        {
            ChangeState(EInputState.Release);
        }
    }

    /// <summary>
    /// Advances one frame: a command that is down counts HoldTime and, after the frame it went down
    /// in (so that frame's handlers see Press), is Hold and tells the listeners again; a release
    /// falls back to None.
    /// </summary>
    public void UpdateCommandState(float deltaTime)
    {
        switch (_state)
        {
            case EInputState.Press:
            case EInputState.Hold:
                HoldTime += deltaTime;
                if (_downFrame != Time.frameCount)
                {
                    ChangeState(EInputState.Hold);
                }
                break;
            case EInputState.Release:
                _state = EInputState.None;
                _isDone = false;
                break;
        }
    }

    /// <summary>
    /// Releases the command whatever its state, so listeners drop anything they hold for it.
    /// </summary>
    public void ForceRelease()
    {
        ChangeState(EInputState.Release);
    }

    /// <summary>
    /// Marks the command used: the handlers after this one see None.
    /// </summary>
    public void Do()
    {
        _isDone = true;
    }

    private void ChangeState(EInputState state)
    {
        _state = state;
        _isDone = false;
        if (_onStateChange != null)
        {
            _onStateChange(this);
        }
    }
}
