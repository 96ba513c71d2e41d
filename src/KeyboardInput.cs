/*
 * Tracks key state by counting the consecutive frames a key is down. KeyboardInputMonitor holds a
 * list of these trackers and updates each one on every call.
 */
using UnityEngine;

public class KeyboardInput
{
    private float _inputValue;
    private uint m_increaseNum;
    public KeyboardInput(KeyCode code)
    {
        this.Keycode = code;
        this.InputState = EInputState.None;
    }

    public KeyCode Keycode { get; private set; }
    public EInputState InputState { get; private set; }

    private uint _increaseNum
    {
        get
        {
            return m_increaseNum;
        }

        // The state is derived before the count is stored, so a drop to 0 can still see the old
        // count. Down, down, down, up, up gives Press, Hold, Hold, Release, None.
        set
        {
            if (value > 1)
            {
                InputState = EInputState.Hold;
            }
            else if (value == 1)
            {
                InputState = EInputState.Press;
            }
            else
            {
                if (m_increaseNum > 0)
                {
                    InputState = EInputState.Release;
                }
                else
                {
                    InputState = EInputState.None;
                }
            }

            m_increaseNum = value;
        }
    }

    public void Update()
    {
        this._inputValue = Input.GetKey(this.Keycode) ? 1 : 0;

        if (this._inputValue > 0)
        {
            _increaseNum = (uint)(_increaseNum + 1);
        }
        else
        {
            _increaseNum = 0;
        }
    }
}

public class KeyboardInputMonitor
{
    private System.Collections.Generic.List<KeyboardInput> _inputKeycodes = new System.Collections.Generic.List<KeyboardInput>();
    public System.Collections.Generic.List<KeyboardInput> InputKeycodes
    {
        get { return _inputKeycodes; }
    }

    /// <summary>
    /// Duplicate key codes are not checked; each call adds another tracker.
    /// </summary>
    public void AddInput(KeyCode keycode)
    {
        _inputKeycodes.Add(new KeyboardInput(keycode));
    }

    public void Update()
    {
        KeyboardInput ki = null;
        for (int i = 0; i < _inputKeycodes.Count; i++)
        {
            ki = _inputKeycodes[i];
            if (ki != null)
            {
                ki.Update();
            }
        }

    }
}
