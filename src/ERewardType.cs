/// <summary>
/// Reward kinds, numbered from None (0) to Story (3).
/// </summary>
public enum ERewardType
{
    None,
    Artifact,
    Soul,
    Story
}
