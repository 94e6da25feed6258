using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A dialog found by id (GlobalManager.GetDialog). Once it has been read, its counter missionKey
/// (if any) is set, which switches a story NPC to its normal dialog.
/// </summary>
public class DialogItem : MonoBehaviour
{
	public int id;
	public string missionKey = string.Empty;
	public List<DialogPart> dialog = new List<DialogPart>();

	public void OnFinished()
	{
		if (!string.IsNullOrEmpty(missionKey))
		{
			MonoSingleton<UserManager>.Instance.userPrefs.SetInt(missionKey, 1);
		}
	}
}
