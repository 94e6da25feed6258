/// <summary>
/// Two bag kinds; Equip is 0, so it is the default.
/// </summary>
public enum BagType
{
    Equip,
    Item,
}
