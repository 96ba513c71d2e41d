/// <summary>
/// The value of a story item config's Single field for an item held at most once.
/// </summary>
public enum EItemSingle
{
    Single = 1
}
