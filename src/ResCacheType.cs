/// <summary>
/// Pool capacities for effects prepared ahead of use.
/// </summary>
public static class ResCacheType
{
    /// <summary>
    /// One instance kept ready for an effect that an event plays later.
    /// </summary>
    public const uint Persistent = 1;
}
