/// <summary>
/// Parts of a character property, from Base (0) to Follow (3).
/// </summary>
public enum ECharPropPart
{
    Base,
    Capacity,
    Value,
    Follow
}
