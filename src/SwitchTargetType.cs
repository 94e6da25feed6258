/// <summary>
/// What a switch acts on: a Door (0) or a Building (1).
/// </summary>
public enum SwitchTargetType
{
    Door,
    Building
}
