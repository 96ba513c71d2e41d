/*
 * Picks the active control mode each frame and then dispatches the resulting commands. Update
 * tests keyboard, gamepad, touch and mouse in that order and stops at the first one with input, so
 * keyboard activity wins over the others in the same frame. The chosen mode is applied only when
 * it changes; that switches cursor visibility and forwards the mode to StandaloneInput.
 */
using UnityEngine;

/// <summary>
/// 输入管理系统
/// </summary>
public class InputSystem : MonoBehaviour
{
    public EControlMode CurrentControlMode;
    public StandaloneInputProxy StandaloneInput;

    InputCommandSystem m_CommandSystem;
    public XInputInteraction XInteraction { get; private set; }
    bool m_Initialize = false;

    void Awake()
    {
        m_Initialize = true;
        m_CommandSystem = GetComponent<InputCommandSystem>();
        XInteraction = new XInputInteraction();
        HideCursor();
    }

    bool IsValidKeyboard()
    {
        if (m_CommandSystem)
        {
            m_CommandSystem.ProcessInputkeyboard();
            // Keyboard commands are processed inside the check itself, so this runs every frame
            // before the mode is chosen.
            return m_CommandSystem.ValidInputKeyboard;
        }

        return false;
    }

    bool IsValidGamepad()
    {
        if (m_CommandSystem)
        {
            // Because Update uses else-if, this runs only on frames with no keyboard input, so
            // XInteraction and gamepad processing are skipped while a key is active.
            XInteraction.Update();
            m_CommandSystem.ProcessInputXBox();
            return m_CommandSystem.ValidInputXBox;
        }

        return false;
    }

    bool IsValidTouch()
    {
        return Input.touchCount > 0;
    }

    bool IsValidMouse()
    {
        if (StandaloneInput)
        {
            // Touch takes precedence: mouse movement counts only when no touch is present.
            return StandaloneInput.IsMouseMove && !IsValidTouch();
        }
        return false;
    }

    void Update()
    {
        if (m_Initialize)
        {
            if (IsValidKeyboard())
            {
                SetControlMode(EControlMode.Keyboard);
            }
            else if (IsValidGamepad())
            {
                SetControlMode(EControlMode.Hand);
            }
            else if (IsValidTouch())
            {
                SetControlMode(EControlMode.Touch);
            }
            else if (IsValidMouse())
            {
                SetControlMode(EControlMode.Mouse);
            }
            // Commands are dispatched every frame, whether or not the mode changed.
            m_CommandSystem.DispathCommand();
        }
    }

    /// <summary>
    /// 设置输入模式
    /// </summary>
    /// <param name="newMode"></param>
    void SetControlMode(EControlMode newMode)
    {
        if (CurrentControlMode != newMode)
        {
            CurrentControlMode = newMode;
            ShowOrHideCursor();

            if (StandaloneInput)
            {
                StandaloneInput.SetControlMode(CurrentControlMode);
            }
        }
    }

    void ShowOrHideCursor()
    {
        switch (CurrentControlMode)
        {
            case EControlMode.None:
            case EControlMode.Keyboard:
            case EControlMode.Hand:
            case EControlMode.Touch:
                {
                    HideCursor();
                }
                break;
            case EControlMode.Mouse:
                {
                    ShowCursor();
                }break;
        }
    }

    void ShowCursor()
    {
        // The pointer enter and exit handling runs only when the cursor goes from hidden to
        // visible.
        if (!Cursor.visible)
        {
            Cursor.visible = true;
            if (StandaloneInput)
            {
                StandaloneInput.HandleOnePointerExitAndEnter();
            }
        }
    }

    void HideCursor()
    {
        Cursor.visible = false;
    }
}
