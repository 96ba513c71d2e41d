/*
 * A Unity component that reports up to four keyboard keys active in the current frame. Awake
 * registers every key of the serialized list with a KeyboardInputMonitor. Each UpdateInput call
 * clears the four frame slots, advances the monitor, and copies each monitored key whose state is
 * not None into the first free slot. ValidInput is set when any key is active, and UpdateInput
 * does nothing useful before Awake has created the monitor.
 */
using UnityEngine;

public class InputKeyboard : MonoBehaviour, InputBase
{
    private KeyboardInputMonitor _inputMonitor;
    public EInputDevice InputDevice = EInputDevice.Keyboard;

    [SerializeField]
    private KeyCode[] _validKcodeS = new KeyCode[] {KeyCode.A,KeyCode.B, KeyCode.C, KeyCode.D, 
        KeyCode.E, KeyCode.F, KeyCode.G,KeyCode.H,KeyCode.I,KeyCode.J,KeyCode.K,KeyCode.L,KeyCode.M,KeyCode.N,
        KeyCode.O,KeyCode.P,KeyCode.Q,KeyCode.R,KeyCode.S,KeyCode.T,KeyCode.U,KeyCode.V,KeyCode.W,KeyCode.X,KeyCode.Y,KeyCode.Z,KeyCode.Alpha0,KeyCode.Alpha1,KeyCode.Alpha2,
        KeyCode.Alpha3,KeyCode.Alpha4,KeyCode.Alpha5,KeyCode.Alpha6,KeyCode.Alpha7,KeyCode.Alpha8,KeyCode.Alpha9,KeyCode.Escape,KeyCode.Tab,KeyCode.Return,
        KeyCode.Space,KeyCode.UpArrow,KeyCode.DownArrow,KeyCode.LeftArrow,KeyCode.RightArrow,KeyCode.LeftShift,KeyCode.RightShift,KeyCode.LeftControl,KeyCode.RightControl,
        KeyCode.LeftAlt,KeyCode.RightAlt,KeyCode.Semicolon,KeyCode.Keypad0,KeyCode.Keypad1,KeyCode.Keypad2,KeyCode.Keypad3,KeyCode.Keypad4,KeyCode.Keypad5,KeyCode.Keypad6,KeyCode.Keypad7,KeyCode.Keypad8,KeyCode.Keypad9,
        KeyCode.KeypadPeriod,KeyCode.KeypadDivide,KeyCode.KeypadMultiply,KeyCode.KeypadMinus,KeyCode.KeypadPlus,KeyCode.KeypadEnter,KeyCode.KeypadEquals};
    public KeyCode[] ValidKcodeS { get { return _validKcodeS; } }

    [SerializeField]
    private KeyCode[] _invalidChangeCodes = new KeyCode[] { KeyCode.Escape,KeyCode.Return };
    public KeyCode[] InvalidChangeCodes { get { return _invalidChangeCodes; } }

    public bool ValidInput { get; private set; }

    public FrameKeyboard[] FrameKeycoardS { get { return m_FrameKeycode; } }

    private FrameKeyboard[] m_FrameKeycode = new FrameKeyboard[] { new FrameKeyboard(), new FrameKeyboard()
        , new FrameKeyboard(), new FrameKeyboard() };

    public class FrameKeyboard
    {
        public KeyCode keycode;
        public EInputState state;

        /// <summary>
        /// A slot counts as taken only when both the key and the state are set; Reset writes None
        /// to both to free it.
        /// </summary>
        public bool IsUsed { get { return keycode != KeyCode.None && state != EInputState.None; } }
    }

    void Awake()
    {
        _inputMonitor = new KeyboardInputMonitor();
        for (int i = 0; i < _validKcodeS.Length; i++)
        {
            var code = _validKcodeS[i];
            _inputMonitor.AddInput(code);
        }
    }

    public void UpdateInput()
    {
        // Slots are cleared first, so the fill below starts from an empty set each frame.
        Reset();
        UpdateCheckInput();
        CalculateAllInput();
    }

    void UpdateCheckInput()
    {
        if (_inputMonitor != null)
            _inputMonitor.Update();
    }

    void CalculateAllInput()
    {
        // This is reset on every call, so it reflects only keys active in this frame.
        ValidInput = false;
        if (_inputMonitor != null)
        {
            var keycodes = _inputMonitor.InputKeycodes;
            KeyboardInput key = null;
            for (int i = 0; i < keycodes.Count; i++)
            {
                key = keycodes[i];
                // Keys whose state is None pass false here and leave the slots untouched.
                TryUpdateValidKeyS(key.Keycode, key.InputState, key.InputState != EInputState.None);
            }
        }
    }


    /// <summary>
    /// Fills the first free slot and returns succ unchanged. With more than four active keys the
    /// extra keys are dropped, but ValidInput is still set.
    /// </summary>
    bool TryUpdateValidKeyS(KeyCode inputCode, EInputState inputState, bool succ)
    {
        if (succ)
        {
            ValidInput = true;
            for (int i = 0; i < m_FrameKeycode.Length; i++)
            {
                if (!m_FrameKeycode[i].IsUsed)
                {
                    m_FrameKeycode[i].keycode = inputCode;
                    m_FrameKeycode[i].state = inputState;
                    break;
                }
            }
        }

        return succ;
    }

    void Reset()
    {
        for (int i = 0; i < m_FrameKeycode.Length; i++)
        {
            m_FrameKeycode[i].keycode = KeyCode.None;
            m_FrameKeycode[i].state = EInputState.None;
        }
    }
}
