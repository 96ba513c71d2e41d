/// <summary>
/// How strongly monsters pick an agent as their target; a higher priority is chosen first.
/// </summary>
public enum EAIHatePriority
{
    Low,
    Normal,
    High
}
