/// <summary>
/// Subtitle kinds, First (0) or Second (1).
/// </summary>
public enum ESubTitleType
{
    First,
    Second
}
