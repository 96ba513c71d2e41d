/// <summary>
/// Control modes, four player slots starting at One = 0, and an input-update contract.
/// </summary>
public enum EControlMode
{
    None,
    Keyboard,
    Hand,
    Mouse,
    Touch
}

public enum EPlayerIndex
{
    One,
    Two,
    Three,
    Four
}

public interface InputBase
{
    void UpdateInput();
}
