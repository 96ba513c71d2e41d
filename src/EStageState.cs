/// <summary>
/// Stage state; Close is 0, so a default value reads as closed.
/// </summary>
public enum EStageState
{
    Close,
    Open
}
