/// <summary>
/// Numbers the 24 achievements 0 through 23 with explicit values, in the same order and spelling as
/// the AchievementIds constants, so both lists must change together.
/// </summary>
public enum AchievementType
{
    journeyon = 0,
    mountainsshaking = 1,
    meltdown = 2,
    freezingland = 3,
    ghostwalking = 4,
    armorcity = 5,
    lordofheavencity = 6,
    firstfight = 7,
    slayingjoy = 8,
    becomeanadept = 9,
    keepslaying = 10,
    crazyslaughter = 11,
    firstslaughter = 12,
    firstgrownup = 13,
    asayoungman = 14,
    asasoldier = 15,
    becomeaworrier = 16,
    worriersblade = 17,
    fightwithgod = 18,
    nomorealone = 19,
    fighttogether = 20,
    skilleduse = 21,
    massiveinjury = 22,
    armageddon = 23,
}
