using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One mission (ids start at 1; 0 means "no mission" on profiles). state: 0 locked, 1 unlocked,
/// 2 in progress, 3 finished with its award waiting, 4 award taken. The awards are the parallel
/// lists awardTypes, awards (key: equipment key or item id; val: amount, or level for equipment),
/// awardTexts (localization key of the line shown) and awardIcons.
/// </summary>
public class Mission : MonoBehaviour
{
	public int id;
	public int state;
	public MapType stage = MapType.NONE;
	public string icon = string.Empty;
	/// <summary>
	/// The UserPrefs counter that shows progress, up to maxStep.
	/// </summary>
	public string paramKey = string.Empty;
	public int maxStep = 1;
	public List<AwardType> awardTypes = new List<AwardType>();
	public List<StringPairInt> awards = new List<StringPairInt>();
	public List<string> awardTexts = new List<string>();
	public List<Texture> awardIcons = new List<Texture>();

	public int currentStep
	{
		get { return Mathf.Min(MonoSingleton<UserManager>.Instance.userPrefs.GetInt(paramKey), maxStep); }
	}

	public List<AwardPartInfo> GetAwardPartInfo()
	{
		List<AwardPartInfo> parts = new List<AwardPartInfo>();
		for (int i = 0; i < awardTypes.Count; i++)
		{
			parts.Add(new AwardPartInfo(i < awardIcons.Count ? awardIcons[i] : null, Localization.Get(awardTexts[i]) + " +" + awards[i].val));
		}
		return parts;
	}

	/// <summary>
	/// Gives every award to the player (gems to the playing hero) and marks the award taken.
	/// </summary>
	public void GetAwards()
	{
		UserManager userMgr = MonoSingleton<UserManager>.Instance;
		for (int i = 0; i < awardTypes.Count; i++)
		{
			StringPairInt award = awards[i];
			switch (awardTypes[i])
			{
			case AwardType.Glod:
				userMgr.UpdateGlod(award.val);
				break;
			case AwardType.Diamond:
				userMgr.UpdateDiamond(award.val);
				break;
			case AwardType.Exp:
				userMgr.UpdateExp(award.val);
				break;
			case AwardType.Equipment:
				userMgr.PutInBag(new StringPairInt { key = award.key, val = award.val });
				break;
			case AwardType.Item:
				userMgr.itemMgr.UpdateItemNumber(int.Parse(award.key), award.val);
				break;
			case AwardType.RedGem:
				userMgr.GetRoleProfile().red += award.val;
				break;
			case AwardType.BlueGem:
				userMgr.GetRoleProfile().blue += award.val;
				break;
			}
		}
		userMgr.UpdateRoleDamageAndDefence();
		state = 4;
	}
}
