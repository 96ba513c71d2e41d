/// <summary>
/// Three shake levels numbered 0 to 2, with Weak as the default.
/// </summary>
public enum ECameraShake
{
    Weak,
    Normal,
    Strong
}
