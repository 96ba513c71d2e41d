/// <summary>
/// Character property kinds, HP or EP, with None (0) as the default.
/// </summary>
public enum ECharPropType
{
    None,
    HP,
    EP
}
