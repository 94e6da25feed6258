/// <summary>
/// Mission categories; Main is 0, followed by Side and Achievement.
/// </summary>
public enum MissionType
{
    Main,
    Side,
    Achievement
}
