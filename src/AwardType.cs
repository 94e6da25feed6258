/// <summary>
/// Kinds of award, with None as the default value 0.
/// </summary>
public enum AwardType
{
    None,
    Glod,
    Diamond,
    Exp,
    Equipment,
    Item,
    RedGem,
    BlueGem
}
