/// <summary>
/// An NPC. tiggerType says what bumping into it does; the dialog ids name DialogItems (story), dialog
/// is a localization key (classic). Mission NPCs work on mission missionId, with progress kept in
/// the counter missionParam (done at needMissionParam) or in items itemId (done at itemNeed).
/// </summary>
public class NPCProfile : Profile
{
	public NPCTriggerType tiggerType;

	public int storyDialogId;
	public int normalDialogId;

	public bool isMissionTrigger;
	public bool costDiamondToFinish;
	public int costDiamondAmount;
	public bool isFinishedMission;
	public int getMissionDialogId;
	public int unlockMissionDialogId;
	public int pickUpMissionDialogId;
	public int finishMissionDialogId;
	public int missionId;
	public string missionParam = string.Empty;
	public int needMissionParam;
	public int itemId;
	public int itemNeed;

	/// <summary>
	/// Chance from 0 to 1 that a dark-shop NPC shows up when its floor is drawn.
	/// </summary>
	public float darkShopAppearOdd;

	public string dialog = string.Empty;
	public int shopId;
	public EeventHandler sbaw;

	/// <summary>
	/// The NPC's mission is done: it becomes finished (its award waits in the mission menu), its
	/// counter is set to the needed value, and the NPC leaves the map.
	/// </summary>
	public void ProcessMissionEnd(NodeData nd)
	{
		Mission mission = MissionManager.Instance.GetMission(missionId);
		if (mission != null && mission.state < 3)
		{
			mission.state = 3;
		}
		if (!string.IsNullOrEmpty(missionParam))
		{
			MonoSingleton<UserManager>.Instance.userPrefs.SetInt(missionParam, needMissionParam);
		}
		nd.typeId = Def.Way;
		nd.hashId = 0;
		GlobalManager.mapMgr.SwitchToMap(MapData.current);
	}
}
