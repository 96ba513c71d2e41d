/*
 * Turns each frame's raw keyboard or gamepad input into up to four PackageCmd packages of game
 * commands, then hands the shared package array to subscribed listeners. A caller runs
 * ProcessInputkeyboard and ProcessInputXBox, then DispathCommand. DispathCommand fires the
 * callback only if either check found input, then clears both flags. Each check resets all
 * packages before filling them. So when both devices report input in one frame, the one processed
 * last replaces the other's packages.
 */
using UnityEngine;
[RequireComponent(typeof(InputCommandMaping))]
[RequireComponent(typeof(InputKeyboard))]
[RequireComponent(typeof(InputXBox))]
public class InputCommandSystem : MonoBehaviour
{
    public const int InputCount = 4;

    public EInputDevice CurrentDevice = EInputDevice.None;

    private InputCommandMaping m_InputCommandMaping;
    private InputKeyboard m_InputKeyboard;
    private InputXBox m_InputXBox;

    private bool m_InitData = false;

    /// <summary>
    /// Holds one package per active key or button. The same array is passed to listeners every time
    /// and is reset in place, so it must be read before the next check.
    /// </summary>
    private PackageCmd[] m_FrameCommand = new[] { new PackageCmd(), new PackageCmd(), new PackageCmd(), new PackageCmd() };

    private System.Action<PackageCmd[]> m_InputChangeAction;

    public bool HasInputAct = false;
    public InputCommandMaping InputMaping
    {
        get { return m_InputCommandMaping; }
    }

    public InputKeyboard InputKeyboard
    {
        get { return m_InputKeyboard; }
    }

    public InputXBox InputXBox
    {
        get { return m_InputXBox; }
    }

    /// <summary>
    /// Removing before adding keeps a handler from being subscribed twice.
    /// </summary>
    public void AddInputChangeAct(System.Action<PackageCmd[]> pCmdChange)
    {
        HasInputAct = true;
        m_InputChangeAction -= pCmdChange;
        m_InputChangeAction += pCmdChange;
    }

    /// <summary>
    /// The flag limits the component lookups to a single run.
    /// </summary>
    void Awake()
    {
        if (!m_InitData)
        {
            m_InitData = true;
            m_InputCommandMaping = this.GetComponent<InputCommandMaping>();
            m_InputKeyboard = this.GetComponent<InputKeyboard>();
            m_InputXBox = this.GetComponent<InputXBox>();
        }
    }

    public bool ValidInputXBox = false;
    public bool ValidInputKeyboard = false;
    public void ProcessInputXBox()
    {
        this.ValidInputXBox = this.CheckInputXBox();
    }

    public void ProcessInputkeyboard()
    {
        this.ValidInputKeyboard = this.CheckInputKeyboard();
    }

    public void DispathCommand()
    {
        if (ValidInputKeyboard || ValidInputXBox)
        {
            DispatchInputChange();

            ValidInputXBox = false;
            ValidInputKeyboard = false;
        }
    }

    void DispatchInputChange()
    {
        if (m_InputChangeAction != null)
        {
            m_InputChangeAction(m_FrameCommand);
        }
    }

    bool CheckInputKeyboard()
    {
        m_InputKeyboard.UpdateInput();

        if (m_InputKeyboard.ValidInput)
        {
            ResetPackage();

            CurrentDevice = m_InputKeyboard.InputDevice;

            InputKeyboard.FrameKeyboard[] arrayFK = m_InputKeyboard.FrameKeycoardS;
            InputKeyboard.FrameKeyboard FK = null;
            for (int i = 0; i < arrayFK.Length; i++)
            {
                FK = arrayFK[i];

                if (FK.IsUsed)
                {
                    // Takes the first package left untouched since the reset; writing state and
                    // device marks it as taken for the next key.
                    PackageCmd pCmd = GetValidPackageCmd();
                    m_InputCommandMaping.TryGetCommand(FK, ref pCmd);

                    pCmd.state = FK.state;
                    pCmd.device = CurrentDevice;
                }
            }
        }

        return m_InputKeyboard.ValidInput;
    }

    bool CheckInputXBox()
    {
        m_InputXBox.UpdateInput();

        if (m_InputXBox.ValidInput)
        {
            ResetPackage();

            CurrentDevice = m_InputXBox.InputDevice;

            InputXBox.FrameXBox[] arrayFXB = m_InputXBox.FrameXBoxS;
            InputXBox.FrameXBox FXB = null;
            for (int i = 0; i < arrayFXB.Length; i++)
            {
                FXB = arrayFXB[i];

                if (FXB.IsUsed)
                {
                    PackageCmd pCmd = GetValidPackageCmd();
                    // Device, state and stick data are copied after the lookup, so a package
                    // carries them even when no command matched.
                    m_InputCommandMaping.TryGetCommand(arrayFXB[i], ref pCmd);

                    pCmd.state = FXB.state;
                    pCmd.joystick = FXB.joystick;
                    pCmd.joyValue = FXB.joyValue;
                    pCmd.device = CurrentDevice;

                }
            }
        }
        return m_InputXBox.ValidInput;
    }

    public PackageCmd GetValidPackageCmd()
    {
        PackageCmd pCmd = null;
        for (int i = 0; i < m_FrameCommand.Length; i++)
        {
            pCmd = m_FrameCommand[i];
            // A package is free only if Do has not consumed it and no device or state has been
            // written since Reset.
            if (pCmd.IsValid && pCmd.device == EInputDevice.None && pCmd.state == EInputState.None)
            {
                return pCmd;
            }
        }

        // Returns null once all four packages are taken.
        return null;
    }

    void ResetPackage()
    {
        for (int i = 0; i < m_FrameCommand.Length; i++)
        {
            m_FrameCommand[i].Reset();
        }
    }

    /// <summary>
    /// Builds a single log line listing each package's four command slots, state and device.
    /// </summary>
    void DebugLog()
    {
        string s = "m_FrameCommand=>";
        for (int i = 0; i < m_FrameCommand.Length; i++)
        {
            for (int j = 0; j < m_FrameCommand[i].commandS.Length; j++)
            {
                s += m_FrameCommand[i].commandS[j].ToString() + " ";
            }

            s += " state=>" + m_FrameCommand[i].state + "   device=>" + m_FrameCommand[i].device + "    ***     ";
        }

        Debug.Log(s);

    }

}

public class PackageCmd
{
    public EInputState state = EInputState.None;
    public EInputDevice device = EInputDevice.None;

    public EInputType joystick = EInputType.None;
    public float joyValue = 0;

    public EInGameCommand[] commandS = new EInGameCommand[4];
    public bool IsValid = true;

    public PackageCmd()
    {
        Reset();
    }

    /// <summary>
    /// Marks the package as consumed; GetValidPackageCmd skips it until Reset.
    /// </summary>
    public void Do()
    {
        IsValid = false;
    }

    /// <summary>
    /// Fills the first empty slot; a fifth command is dropped.
    /// </summary>
    public void AddCommand(EInGameCommand command)
    {
        for (int i = 0; i < commandS.Length; i++)
        {
            if (commandS[i] == EInGameCommand.None)
            {
                commandS[i] = command;
                break;
            }
        }
    }

    /// <summary>
    /// Returns every field to its empty state, which makes the package free again.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < commandS.Length; i++)
        {
            commandS[i] = EInGameCommand.None;
        }
        state = EInputState.None;
        device = EInputDevice.None;
        joystick = EInputType.None;
        joyValue = 0;
        IsValid = true;
    }

}
