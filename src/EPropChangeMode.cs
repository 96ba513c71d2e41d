/// <summary>
/// Property change modes: ByAmount (0), ByPercent (1), SetToPercent (2).
/// </summary>
public enum EPropChangeMode
{
    ByAmount,
    ByPercent,
    SetToPercent
}
