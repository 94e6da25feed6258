/// <summary>
/// Consumable kinds; Undefined is 0, so an unset value reads as Undefined.
/// </summary>
public enum ConsumableType
{
    Undefined,
    DoorKey,
    YaoShui
}
