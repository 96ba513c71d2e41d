using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The game's input module on the UI "EventSystem" object: the game's commands move the UI
/// selection and submit the selected control, and a moving mouse is reported to the input system.
/// </summary>
public class StandaloneInputProxy : StandaloneInputModule
{
    private Vector3 _lastMousePosition;

    /// <summary>
    /// The device mode the input system last switched to.
    /// </summary>
    public EControlMode ControlMode { get; private set; }

    /// <summary>
    /// True when the mouse has moved since the last time this was asked.
    /// </summary>
    public bool IsMouseMove
    {
        get
        {
            Vector3 mousePosition = Input.mousePosition;
            bool moved = mousePosition != _lastMousePosition;
            _lastMousePosition = mousePosition;
            return moved;
        }
    }

    public void SetControlMode(EControlMode mode)
    {
        ControlMode = mode;
    }

    /// <summary>
    /// Redoes the pointer's exit and enter once the cursor shows again. What lies under the pointer
    /// is found by raycasting, and this build has no UI raycaster, so the pointer is over nothing
    /// and there is nothing to exit or enter.
    /// </summary>
    public void HandleOnePointerExitAndEnter()
    {
    }

    /// <summary>
    /// Moves the selection to the selectable on the side the move points to; the larger axis
    /// decides, and a tie goes to the vertical one.
    /// </summary>
    public void ProcessCommandMove(Vector2 move)
    {
        GameObject selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
        Selectable current = selected ? selected.GetComponent<Selectable>() : null;
        if (current == null || move == Vector2.zero)
        {
            return;
        }

        Selectable next;
        if (Mathf.Abs(move.x) > Mathf.Abs(move.y))
        {
            next = move.x > 0f ? current.FindSelectableOnRight() : current.FindSelectableOnLeft();
        }
        else
        {
            next = move.y > 0f ? current.FindSelectableOnUp() : current.FindSelectableOnDown();
        }
        if (next != null)
        {
            next.Select();
        }
    }

    /// <summary>
    /// Sends submit to the selected control, as the Confirm command of the UI.
    /// </summary>
    public void ProcessCommandSubmit()
    {
        EventSystem eventSystem = EventSystem.current;
        if (eventSystem && eventSystem.currentSelectedGameObject)
        {
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, new BaseEventData(eventSystem), ExecuteEvents.submitHandler);
        }
    }
}
