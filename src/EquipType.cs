/// <summary>
/// Equipment kinds, with Unidefined, spelled as is, as the zero default.
/// </summary>
public enum EquipType
{
    Unidefined,
    Weapon,
    Armor,
    Other

}
