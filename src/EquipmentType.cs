/// <summary>
/// Equipment slots Head, Weapon and Cuirass, following Unknown as the zero default.
/// </summary>
public enum EquipmentType
{
    Unknown
    , Head,Weapon ,Cuirass

}
