/*
 * Component holding one mission's text keys; each getter joins a localized label, looked up by a
 * fixed key, with the localized value of its field, and only id is shown in the Inspector.
 */
using UnityEngine;

public class MissionDesc : MonoBehaviour
{
    public int id = 0;
    [HideInInspector] public string title = string.Empty;
    [HideInInspector] public string desc = string.Empty;
    [HideInInspector] public string award = string.Empty;
    [HideInInspector] public string stage = string.Empty;

    public string GetTitle()
    {
        return Localization.Get("k15") + Localization.Get(title);
    }
    
    public string GetDesc()
    {
        return Localization.Get("k16") + Localization.Get(desc);
    }

    public string GetAward()
    {
        return Localization.Get("k17") + Localization.Get(award);
    }
    
    public string GetStage()
    {
        // An unset stage yields an empty string rather than a lone label.
        return string.IsNullOrEmpty(stage) ? string.Empty : Localization.Get("k18") + Localization.Get(stage);
    }
}
