/// <summary>
/// What an ability costs: artifact mana, stacks of a buff, or story items.
/// </summary>
public enum EAbilityCostType
{
    Mana,
    Buff,
    Item
}
