/// <summary>
/// Three door colours, numbered Blue 0, Yellow 1 and Red 2.
/// </summary>
public enum DoorType
{
    Blue,
    Yellow,
    Red,
}
