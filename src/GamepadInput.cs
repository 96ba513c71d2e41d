/// <summary>
/// Tracks one Rewired input for one player and turns each frame's reading into a value and a press
/// state. Update reads the axis or button into Value and compares it with a dead zone. That
/// comparison drives a frame counter whose setter derives inputState, so the state only advances
/// when Update runs once per frame.
/// </summary>
public class GamepadInput
{
    private Rewired.Player RewiredPlayer;
    private bool _isJoyTrigger;
    private float _joyDeadZone = 0.56f;
    private float _joyTriggerFactor = 0.1f;

	public GamepadInput(Rewired.Player rPlayer, ERewiredInput erInput, EInputType inputType, string inputName, bool joyTrigger)
    {
        RewiredPlayer = rPlayer;
        ERInput = erInput;
        InputType = inputType;
        InputName = inputName;
        _isJoyTrigger = joyTrigger;
	}
    
    public ERewiredInput ERInput { get; private set; }
    public string InputName { get; private set; }
    public EInputType InputType { get; private set; }
    public EInputState inputState { get; private set; }
    public float Value { get; private set; }

    private uint m_increaseNum;
    private uint _increaseNum
    {
        get { return m_increaseNum; }
        set
        {
            // The state comes from the new count before it is stored. For example, counts 1, 2, 3,
            // 0, 0 over five frames give Press, Hold, Hold, Release, None.
            if(value > 1)
            {
                inputState = EInputState.Hold;
            }
            else if (value == 1)
            {
                inputState = EInputState.Press;
            }
            else if (m_increaseNum > 0)
            {
                inputState = EInputState.Release;
            }
            else
            {
                inputState = EInputState.None;
            }

            m_increaseNum = value;
        }
    }

    public void Update()
    {
        if(RewiredPlayer != null)
        {
            if(InputType == EInputType.Joystick)
            {
                Value = RewiredPlayer.GetAxis(InputName);
            }
            else if (InputType == EInputType.Button)
            {
                var value = RewiredPlayer.GetButton(InputName);
                Value = value ? 1 : 0;
            }
            // Triggers use the 0.1 threshold and other inputs use 0.56; a button Value is 0 or 1,
            // so a pressed button passes either one.
            var deadZone = (_isJoyTrigger) ? _joyTriggerFactor : _joyDeadZone;
            if (UnityEngine.Mathf.Abs(Value) > deadZone)
            {
                _increaseNum += 1;
            }
            else
            {
                _increaseNum = 0;
            }
        }
    }
}
