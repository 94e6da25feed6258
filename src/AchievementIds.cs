/// <summary>
/// Holds one string id per achievement, 24 constants in all, each named like an AchievementType
/// member and set to "ACHIEVEMENT_ID_" plus that name in upper case. They follow the enum's order
/// from journeyon (0) to armageddon (23), so adding an achievement means adding it here and in
/// AchievementType with matching spelling. Because these are const fields, the compiler copies each
/// string into any assembly that uses it, so a changed value only takes effect there after that
/// assembly is rebuilt.
/// </summary>
public static class AchievementIds
{
    public const string journeyon = "ACHIEVEMENT_ID_JOURNEYON";
    public const string mountainsshaking = "ACHIEVEMENT_ID_MOUNTAINSSHAKING";
    public const string meltdown = "ACHIEVEMENT_ID_MELTDOWN";
    public const string freezingland = "ACHIEVEMENT_ID_FREEZINGLAND";
    public const string ghostwalking = "ACHIEVEMENT_ID_GHOSTWALKING";
    public const string armorcity = "ACHIEVEMENT_ID_ARMORCITY";
    public const string lordofheavencity = "ACHIEVEMENT_ID_LORDOFHEAVENCITY";
    public const string firstfight = "ACHIEVEMENT_ID_FIRSTFIGHT";
    public const string slayingjoy = "ACHIEVEMENT_ID_SLAYINGJOY";
    public const string becomeanadept = "ACHIEVEMENT_ID_BECOMEANADEPT";
    public const string keepslaying = "ACHIEVEMENT_ID_KEEPSLAYING";
    public const string crazyslaughter = "ACHIEVEMENT_ID_CRAZYSLAUGHTER";
    public const string firstslaughter = "ACHIEVEMENT_ID_FIRSTSLAUGHTER";
    public const string firstgrownup = "ACHIEVEMENT_ID_FIRSTGROWNUP";
    public const string asayoungman = "ACHIEVEMENT_ID_ASAYOUNGMAN";
    public const string asasoldier = "ACHIEVEMENT_ID_ASASOLDIER";
    public const string becomeaworrier = "ACHIEVEMENT_ID_BECOMEAWORRIER";
    public const string worriersblade = "ACHIEVEMENT_ID_WORRIERSBLADE";
    public const string fightwithgod = "ACHIEVEMENT_ID_FIGHTWITHGOD";
    public const string nomorealone = "ACHIEVEMENT_ID_NOMOREALONE";
    public const string fighttogether = "ACHIEVEMENT_ID_FIGHTTOGETHER";
    public const string skilleduse = "ACHIEVEMENT_ID_SKILLEDUSE";
    public const string massiveinjury = "ACHIEVEMENT_ID_MASSIVEINJURY";
    public const string armageddon = "ACHIEVEMENT_ID_ARMAGEDDON";
}
