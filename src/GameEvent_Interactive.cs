/// <summary>
/// 需要玩家输出交互
/// </summary>
public class GameEvent_Interactive : GameEvent
{
    /// <summary>
    /// This keeps CouldBePass false until finished, even for non-blocking events.
    /// </summary>
    public override bool NeedInteraction
    {
        get { return true; }
    }
}
