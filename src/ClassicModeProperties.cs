/// <summary>
/// Eleven classic mode properties, numbered 0 (LV) through 10 (BOOK).
/// </summary>
public enum ClassicModeProperties
{
    LV,
    HP,
    ATK,
    DEF,
    EXP,
    GOLD,
    RED,
    BLUE,
    YELLOW,
    SHOE,
    BOOK

}
