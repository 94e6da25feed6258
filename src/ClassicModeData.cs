/// <summary>
/// Serializable record of classic-mode progress: last coordinates, integer counters, the last floor
/// name and a list of unlocked floor names.
/// </summary>
[System.Serializable]
public class ClassicModeData
{
    public int lastX;
    public int lastY;
    public int lv;
    public int hp;
    public int atk;
    public int def;
    public int exp;
    public int glod;
    public int red;
    public int blue;
    public int yellow;
    public int shoe;
    public int book;

    /// <summary>
    /// Both start empty rather than null, so a new instance holds usable defaults.
    /// </summary>
    public string lastFloor = string.Empty;
    public System.Collections.Generic.List<string> unlockFloors = new System.Collections.Generic.List<string>();
}
