/// <summary>
/// String ids for the hpvalue, attackvalue and defensevalue leaderboards, held as constants.
/// </summary>
public static class LeaderboardIds
{
    public const string hpvalue = "LEADERBOARD_ID_HPVALUE";
    public const string attackvalue = "LEADERBOARD_ID_ATTACKVALUE";
    public const string defensevalue = "LEADERBOARD_ID_DEFENSEVALUE";
}
