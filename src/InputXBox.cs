/*
 * A Unity component that gathers gamepad input from four Rewired players into up to four per-frame
 * slots. Awake builds one GamepadInputManager per player, maps its inputs to EXBoxName commands,
 * subscribes to controller connection and hands unassigned joysticks to players. Each UpdateInput
 * clears the slots, refreshes InputDevice at intervals, and updates every manager. It then copies
 * each manager's reported commands into free slots, turning axis values into signed direction
 * names.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using Rewired.ControllerExtensions;

public class InputXBox : MonoBehaviour,InputBase
{
    public EInputDevice InputDevice;

    public EXBoxName[] ValidXBoxS = new EXBoxName[] {EXBoxName.LA_X,EXBoxName.LA_Y
        ,EXBoxName.RA_X,EXBoxName.RA_Y
        ,EXBoxName.DPad_X,EXBoxName.DPad_Y
        ,EXBoxName.LT,EXBoxName.RT
        ,EXBoxName.A,EXBoxName.B,EXBoxName.X,EXBoxName.Y,EXBoxName.LB,EXBoxName.RB,EXBoxName.Start,EXBoxName.Back,EXBoxName.TouchPad };

    public bool ValidInput { get; private set; }

    public FrameXBox[] FrameXBoxS { get { return m_FrameXBox; } }

    private FrameXBox[] m_FrameXBox = new FrameXBox[] { new FrameXBox(), new FrameXBox(),
    new FrameXBox(), new FrameXBox()};

    public class FrameXBox
    {
        public EXBoxName xbox;
        public EInputState state;//按下，(长按)，松开，（长按过程）
        public EInputType joystick;//摇杆，按钮
        public float joyValue;//摇杆有效值

        public bool IsUsed { get { return xbox != EXBoxName.None && state != EInputState.None; } }
    }

    private bool _bInit;
    private float _increaseTime;
    private List<GamepadInputManager> _inputGamepadMgrs = new List<GamepadInputManager>();
    /// <summary>
    /// The number of managers created in Awake, one for each Rewired player id from 0 to 3.
    /// </summary>
    private int playerCount = 4;
    /// <summary>
    /// Seconds of unscaled time between checks of the connected controller type.
    /// </summary>
    private float _checkInputInterval = 0.1f;

    private void Awake()
    {
        _bInit = true;
        Rewired.ReInput.ControllerConnectedEvent += OnControllerConnected;
        for (int i = 0; i < playerCount; ++i)
        {
            AddGamepadManager(i);
        }

        foreach (Joystick j in ReInput.controllers.Joysticks)
        {
            if (ReInput.controllers.IsJoystickAssigned(j))
                continue; // joystick is already assigned to a Player
                          // assign joystick to next open player
            AssignJoystickToNextOpenPlayer(j);
        }
    }

    void AddGamepadManager(int player)
    {
        GamepadInputManager mgr = new GamepadInputManager(player);
        // Sticks, face buttons, shoulders and triggers map straight through. The four DPad buttons
        // map to signed DPad axis names, for example up to DPad_Y_P and left to DPad_X_N.
        mgr.AddInput(ERewiredInput.LA_X, EXBoxName.LA_X);
        mgr.AddInput(ERewiredInput.LA_Y, EXBoxName.LA_Y);
        mgr.AddInput(ERewiredInput.RA_X, EXBoxName.RA_X);
        mgr.AddInput(ERewiredInput.RA_Y, EXBoxName.RA_Y);
        mgr.AddInput(ERewiredInput.A, EXBoxName.A);
        mgr.AddInput(ERewiredInput.B, EXBoxName.B);
        mgr.AddInput(ERewiredInput.X, EXBoxName.X);
        mgr.AddInput(ERewiredInput.Y, EXBoxName.Y);
        mgr.AddInput(ERewiredInput.LB, EXBoxName.LB);
        mgr.AddInput(ERewiredInput.RB, EXBoxName.RB);
        mgr.AddInput(ERewiredInput.Back, EXBoxName.Back);
        mgr.AddInput(ERewiredInput.Start, EXBoxName.Start);
        mgr.AddInput(ERewiredInput.LT, EXBoxName.LT);
        mgr.AddInput(ERewiredInput.RT, EXBoxName.RT);
        mgr.AddInput(ERewiredInput.DPadUp,EXBoxName.DPad_Y_P);
        mgr.AddInput(ERewiredInput.DPadDown, EXBoxName.DPad_Y_N);
        mgr.AddInput(ERewiredInput.DPadLeft, EXBoxName.DPad_X_N);
        mgr.AddInput(ERewiredInput.DPadRight, EXBoxName.DPad_X_P);
        _inputGamepadMgrs.Add(mgr);
    }

    void OnControllerConnected(ControllerStatusChangedEventArgs args)
    {
        // if the connected controller is a joystick
        if (args.controllerType != ControllerType.Joystick)
            return;
        AssignJoystickToNextOpenPlayer(ReInput.controllers.GetJoystick(args.controllerId));
    }

    private void AssignJoystickToNextOpenPlayer(Rewired.Joystick joy)
    {
        foreach (GamepadInputManager mgr in _inputGamepadMgrs)
        {
            Player player = mgr.player;
            // Players that are null or already hold a joystick are skipped.
            if (player != null)
            {
                if (mgr.player.controllers.joystickCount > 0)
                    continue;
                mgr.player.controllers.AddController(joy, true);
            }
        }
    }

    public void UpdateInput()
    {
        if (!_bInit)
            return;
        // The order is: clear the slots, refresh the device, update the managers, then read their
        // results.
        Reset();
        UpdateJoystickType();
        UpdateCheckInput();
        UpdateCalculateInput();
    }

    void UpdateJoystickType()
    {
        // On mobile, InputDevice keeps its current value. PS4 and Switch set a fixed device
        // without querying controllers.
        if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return;
        }
        else if(XUtil.IsPlatformPS4())
        {
            InputDevice = EInputDevice.DualShock4;
            return;
        }
        else if(Application.platform == RuntimePlatform.Switch)
        {
            InputDevice = EInputDevice.XBOX;
            return;
        }

        if (!ReInput.isReady)
            return;
        _increaseTime += Time.unscaledDeltaTime;
        if (_increaseTime >= _checkInputInterval)
        {
            // Keeps the remainder so the interval does not drift; for example, 0.13 s accumulated
            // leaves 0.03 s toward the next check.
            _increaseTime = _increaseTime % _checkInputInterval;

            foreach(var mgr in _inputGamepadMgrs)
            {
                if(mgr.IsValidPlayer)
                {
                    var player = mgr.player;
                    
                    // Every joystick overwrites InputDevice, so the last player with a joystick
                    // decides. Within one player, any DualShock 4 wins because it ends that
                    // player's scan.
                    foreach(var joystick in player.controllers.Joysticks)
                    {
                        var dualExtension = joystick.GetExtension<IDualShock4Extension>();
                        if(dualExtension != null)
                        {
                            InputDevice = EInputDevice.DualShock4;
                            break;
                        }
                        else
                        {
                            InputDevice = EInputDevice.XBOX;
                        }
                    }
                }
            }
        }
    }

    void UpdateCheckInput()
    {
        _inputGamepadMgrs.ForEach((mgr) => { mgr.Update(); });
    }
    void UpdateCalculateInput()
    {
        ValidInput = false;
        GamepadInputManager mgr = null;
        for (int i = 0; i < _inputGamepadMgrs.Count; i ++)
        {
            mgr = _inputGamepadMgrs[i];
            if(mgr != null)  
            {
                var infos = mgr.GetValidInfos;
                if(infos != null)
                {
                    ValidInputInfo info = null;
                    for (int j = 0; j < infos.Length; j++)
                    {
                        info = infos[j];
                        // An entry whose InputName is None is a pool slot left unused this frame.
                        if(info != null && info.InputName != EXBoxName.None)
                        {
                            // An axis entry carries one name for both directions.
                            // XBoxUtil.GetXBoxNamePN picks the name to pass on from whether the
                            // value is above zero, so exactly zero counts as not positive.
                            if(info.InputType == EInputType.Joystick)
                            {
                                TryUpdateValidKeyS(XBoxUtil.GetXBoxNamePN(info.InputName, info.InputValue > 0), info.InputState, info.InputType, info.InputValue);
                            }
                            else
                            {
                                TryUpdateValidKeyS(info.InputName, info.InputState, info.InputType, info.InputValue);
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Fills the first of the four free slots and returns whether the state is active. With more
    /// than four active commands the extras are dropped, but ValidInput is still set.
    /// </summary>
    bool TryUpdateValidKeyS(EXBoxName inputName, EInputState inputState, EInputType inputType, float inputValue)
    {
        var succ = inputState != EInputState.None;
        if (succ)
        {
            ValidInput = true;
            FrameXBox frame = null;
            for (int i = 0; i < m_FrameXBox.Length; i++)
            {
                frame = m_FrameXBox[i];
                if (frame != null && !frame.IsUsed)
                {
                    frame.xbox = inputName;
                    frame.state = inputState;
                    frame.joystick = inputType;
                    frame.joyValue = inputValue;
                    break;
                }
            }
        }

        return succ;
    }
    void Reset()
    {
        FrameXBox frame = null;
        for (int i = 0; i < m_FrameXBox.Length; i++)
        {
            frame = m_FrameXBox[i];
            if (frame != null)
            {
                frame.xbox = EXBoxName.None;
                frame.state = EInputState.None;
                frame.joystick = EInputType.None;
                frame.joyValue = 0;
            }
        }
    }
}
