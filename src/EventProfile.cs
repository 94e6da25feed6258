using UnityEngine;

/// <summary>
/// An event tile. A Switcher opens the building or door at (targetX, targetY) on the same floor;
/// a BattleTrigger fights the monster at the tile's own toX/toY; a Shop opens shop shopId
/// (classic mode).
/// </summary>
public class EventProfile : Profile
{
	public enum EType
	{
		Error,
		Dialog,
		BattleTrigger,
		Other,
		Shop,
		Switcher,
	}

	public EType eventType;
	public SwitchTargetType switchTargetType;
	public int targetX;
	public int targetY;
	public int shopId;

	/// <summary>
	/// Turns the target tile into a way tile. A building loses its top sprite layer and the floor
	/// is redrawn; a door plays its opening animation first. Then onSwitched gets the door object
	/// (null for a building) for the caller to destroy.
	/// </summary>
	public void SwitchTarget(Callback<GameObject> onSwitched = null)
	{
		NodeData target = MapData.current.nodeDatas[targetX, targetY];
		target.typeId = Def.Way;
		target.hashId = 0;
		if (switchTargetType == SwitchTargetType.Building)
		{
			EeventHandler.SetAsWay(targetX, targetY);
			GlobalManager.mapMgr.SwitchToMap(MapData.current);
		}

		GameObject doorGo = null;
		GlobalManager.mapMgr.doors.TryGetValue(target, out doorGo);
		GlobalManager.mapMgr.doors.Remove(target);
		EventDelegate.Callback done = () =>
		{
			if (onSwitched != null)
			{
				onSwitched(doorGo);
			}
		};
		UISpriteAnimation anim = doorGo != null ? doorGo.GetComponent<UISpriteAnimation>() : null;
		if (anim != null)
		{
			anim.ResetToBeginning();
			anim.enabled = true;
			MonoSingleton<GlobalManager>.Instance.PlayFxSound(Def.OpenDoorSound);
			anim.SetOnFinished(done);
		}
		else
		{
			done();
		}
	}
}
