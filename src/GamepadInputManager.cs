/*
 * Polls one Rewired player's gamepad and turns each active input into game commands every frame.
 * The constructor fetches the player and registers eighteen fixed inputs, each with an empty
 * command list, and AddInput then attaches EXBoxName commands to them. Update first advances every
 * GamepadInput. It then clears the ten pooled ValidInputInfo slots and fills one slot per command
 * of each input whose state is not None, so readers of GetValidInfos see only this frame's
 * results.
 */
using System;
using System.Collections.Generic;

public class GamepadInputManager
{
    public int PlayerId;
    private List<GamepadInput> _gamepadInputs = new List<GamepadInput>();
    /// <summary>
    /// The custom comparer hashes each enum key as its integer value. Each registered input maps to
    /// the commands it emits, and the list may be empty.
    /// </summary>
    private Dictionary<ERewiredInput, List<EXBoxName>> _inputMaping = new Dictionary<ERewiredInput,List<EXBoxName>>(ERewiredInputComparer.Instance);
    /// <summary>
    /// A fixed pool of ten result slots, cleared and refilled every frame instead of reallocated.
    /// </summary>
    public ValidInputInfo[] CacheValidInput = new ValidInputInfo[]
    { new ValidInputInfo(), new ValidInputInfo(), new ValidInputInfo(), new ValidInputInfo(), new ValidInputInfo(),
      new ValidInputInfo(), new ValidInputInfo(), new ValidInputInfo(), new ValidInputInfo(), new ValidInputInfo() };

    private class ERewiredInputComparer : IEqualityComparer<ERewiredInput>
    {
        bool IEqualityComparer<ERewiredInput>.Equals(ERewiredInput x, ERewiredInput y)
        {
            return x == y;
        }

        int IEqualityComparer<ERewiredInput>.GetHashCode(ERewiredInput obj)
        {
            return (int)obj;
        }

        public static readonly ERewiredInputComparer Instance = new ERewiredInputComparer();
    }

	public GamepadInputManager(int playerId)
    {
        // The player is fetched before the inputs are added because each GamepadInput captures it.
        // If it is null, IsValidPlayer is false and the inputs never update their values.
        player = Rewired.ReInput.players.GetPlayer(playerId);
        AddGamepadInput(ERewiredInput.LA_X, EInputType.Joystick, "LA_X");
        AddGamepadInput(ERewiredInput.LA_Y, EInputType.Joystick, "LA_Y");

        AddGamepadInput(ERewiredInput.RA_X, EInputType.Joystick, "RA_X");
        AddGamepadInput(ERewiredInput.RA_Y, EInputType.Joystick, "RA_Y");

        // The trailing true marks the triggers, which use the smaller trigger dead zone in
        // GamepadInput.
        AddGamepadInput(ERewiredInput.LT, EInputType.Joystick, "LT", true);
        AddGamepadInput(ERewiredInput.RT, EInputType.Joystick, "RT", true);

        AddGamepadInput(ERewiredInput.A, EInputType.Button, "A");
        AddGamepadInput(ERewiredInput.B, EInputType.Button, "B");
        AddGamepadInput(ERewiredInput.X, EInputType.Button, "X");
        AddGamepadInput(ERewiredInput.Y, EInputType.Button, "Y");

        AddGamepadInput(ERewiredInput.Back, EInputType.Button, "Back");
        AddGamepadInput(ERewiredInput.Start, EInputType.Button, "Start");

        AddGamepadInput(ERewiredInput.LB, EInputType.Button, "LB");
        AddGamepadInput(ERewiredInput.RB, EInputType.Button, "RB");

        AddGamepadInput(ERewiredInput.DPadUp, EInputType.Button, "DPadUp");
        AddGamepadInput(ERewiredInput.DPadRight, EInputType.Button, "DPadRight");
        AddGamepadInput(ERewiredInput.DPadDown, EInputType.Button, "DPadDown");
        AddGamepadInput(ERewiredInput.DPadLeft, EInputType.Button, "DPadLeft");
    }

    public Rewired.Player player { get; private set; }

    public ValidInputInfo[] GetValidInfos { get { return CacheValidInput; } }

    public bool IsValidPlayer { get { return player != null; } }

    /// <summary>
    /// Creates the tracker and makes sure a command list exists for the input, so later AddInput
    /// calls append to that same list.
    /// </summary>
    void AddGamepadInput(ERewiredInput rinput, EInputType device, string inputName, bool joyTrigger = false)
    {
        _gamepadInputs.Add(new GamepadInput(player, rinput, device, inputName, joyTrigger));
        List<EXBoxName> eBoxNames = null;
        if(!_inputMaping.TryGetValue(rinput, out eBoxNames))
        {
            eBoxNames = new List<EXBoxName>();
            _inputMaping.Add(rinput, eBoxNames);
        }
    }

    /// <summary>
    /// Appends a command to the input's list. The same command added twice is reported twice per
    /// frame. A key with no tracker from the constructor gets a list but never fires.
    /// </summary>
    public void AddInput(ERewiredInput rInput, EXBoxName cmd)
    {
        List<EXBoxName> commands;
        if (!_inputMaping.TryGetValue(rInput, out commands))
        {
            commands = new List<EXBoxName>();
            _inputMaping.Add(rInput, commands);
        }
        commands.Add(cmd);
    }

	/// <summary>
	/// The order matters: input states must be current before the slots are rebuilt from them.
	/// </summary>
	public void Update()
    {
        UpdateGamepadInput();
        UpdateCheckValid();
    }

    void UpdateCheckValid()
    {
        ClearInputInfos();
        GamepadInput gamepadInput = null;
        for(int i = 0; i < _gamepadInputs.Count; i ++)
        {
            gamepadInput = _gamepadInputs[i];
            // Press, Hold and Release all count as active, so Release is reported for the single
            // frame after the input drops below its dead zone.
            if(gamepadInput != null && (gamepadInput.inputState != EInputState.None))
            {
                List<EXBoxName> commands = null;
                _inputMaping.TryGetValue(gamepadInput.ERInput, out commands);

                if(commands != null)
                {
                    EXBoxName cmd = EXBoxName.None;
                    for(int j = 0; j < commands.Count; j ++)
                    {
                        cmd = commands[j];
                        var info = GetUnUsedInputInfo();
                        info.SetData(cmd, gamepadInput.inputState, gamepadInput.InputType, gamepadInput.Value);
                    }
                }
            }
        }
    }

    void ClearInputInfos()
    {
        ValidInputInfo info = null;
        for(int i = 0; i< CacheValidInput.Length; i ++)
        {
            info = CacheValidInput[i];
            if(info != null)
                info.Reset();
        }
    }

    /// <summary>
    /// Returns the first slot not yet filled this frame. If all ten are used, the loop ends on the
    /// last slot, and the caller's SetData overwrites it.
    /// </summary>
    ValidInputInfo GetUnUsedInputInfo()
    {
        ValidInputInfo info = null;
        for(int i = 0; i < CacheValidInput.Length; i ++)
        {
            info = CacheValidInput[i];
            if(info != null && !info.Used)
            {
                break;
            }
        }
        return info;
    }

    void UpdateGamepadInput()
    {
        _gamepadInputs.ForEach((input) => { input.Update(); });
    }
}

/// <summary>
/// One reported command for the current frame; Used marks it as taken until ClearInputInfos calls
/// Reset.
/// </summary>
public class ValidInputInfo
{
    public EXBoxName InputName;
    public EInputState InputState;
    public EInputType InputType;
    public float InputValue;
    public bool Used;

    public ValidInputInfo() { }

    public void SetData(EXBoxName name, EInputState state, EInputType type, float value)
    {
        Used = true;
        InputName = name;
        InputState = state;
        InputType = type;
        InputValue = value;
    }

    public void Reset()
    {
        Used = false;
        InputName = EXBoxName.None;
        InputState = EInputState.None;
        InputType = EInputType.None;
        InputValue = 0;
    }
}
