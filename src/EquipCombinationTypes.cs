/// <summary>
/// Equipment set kinds; None is 0 and eight named sets follow.
/// </summary>
public enum EquipCombinationTypes
{
    None,
    Earth,
    Fire,
    Snow,
    Dark,
    Golden,
    King,
    Magic,
    Story
}
