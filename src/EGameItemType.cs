/// <summary>
/// Game item kinds, from Souls (0) to StoryItem (4).
/// </summary>
public enum EGameItemType
{
    Souls,
    Essence,
    Potion,
    Equip,
    StoryItem
}
