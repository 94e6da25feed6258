/// <summary>
/// Three medicine grades, numbered Normal 0, Big 1 and Super 2.
/// </summary>
public enum MedicineType
{
    Normal,
    Big,
    Super
}
