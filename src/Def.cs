/*
 * Holds shared constants that other classes read. They cover HUD colours, stored-data key names,
 * short k-numbered text keys, and integer codes for HUD state, turns, tutorial steps, directions,
 * map cells, items and shop types. It also holds grid sizes and layer depths. Nothing here is
 * computed, so editing a string changes which stored value or text entry a caller reaches.
 */
using UnityEngine;

public static class Def {
	/// <summary>
	/// These are static fields rather than const because C# cannot declare a Color struct const,
	/// which also means they can be reassigned at runtime.
	/// </summary>
	public static Color hudColorRed = Color.red;
	public static Color hudColorYellow = Color.yellow;
	public static Color hudColorGreen = Color.green;

	public const string DontShowAgain = "DontShowAgain";
	/// <summary>
	/// The constant's name and its string differ. Data is keyed by the string, so renaming the
	/// constant is harmless but editing the string is not.
	/// </summary>
	public const string BuyedAnyThings = "buyAnyThing";
	public const string NeedPickUpMissionAtFirst = "k35";
	public const string AksToResetStoryMode = "k657";
	public const string ResetStoryModeOk = "k658";
	public const string AskToGoldShop = "k1405";
	public const string AskToDiamondShop = "k1406";
	public const string AksToBuyCM = "k1409";
	public const string BuyedCombatMachine = "BuyedCombatMachine";
	/// <summary>
	/// NameKey, LevelKey and RateTypeKey hold the same strings as mingchengmaohao, dengjimaohao and
	/// pinzhimaohao below. UIEquipmentTip writes these three strings as literals rather than using
	/// either constant, so editing them here does not reach it.
	/// </summary>
	public const string NameKey = "k589" ;
	public const string LevelKey = "k615";
	public const string RateTypeKey = "k590";
	public const string EquipByKey = "k24";
	public const string EmptyText = "-";
	/// <summary>
	/// Equipment.CalculateDiamondPay computes 10 * curLv and does not read this value.
	/// </summary>
	public const int EquipIntensifyDiamondPay = 100;
	public const string version = "MTWY_VERSION_1.3";
	public const string OpenDoorSound = "kaimen_fx";
	public const string TutorialMonsterKey = "minbing1";
	public const string Gestures0 = "Circle";
	public const string Gestures1 = "Triangle";
	public const string Gestures2 = "Square";
	public const string TutorialSK1OK = "TutorialSK1OK";
	public const string TutorialSK2OK = "TutorialSK2OK";
	public const string TutorialSK3OK = "TutorialSK3OK";

	/// <summary>
	/// The HUD codes run green 0, yellow 1, red 2. The turn codes reuse 0 and 1, so a bare number
	/// does not say which set it belongs to.
	/// </summary>
	public const int green = 0;
	public const int yellow = 1;
	public const int red = 2;
	public const int playerTurn = 0;
	public const int monsterTurn = 1;

	/// <summary>
	/// This is the key name for the tutorial state. The step codes that follow run 0 to 3 in order,
	/// with TutorialEnd last.
	/// </summary>
	public const string tutorialStateKey = "MtwyTutorialKey";
	public const int EnterStage = 0;
	public const int EnterBattle = 1;
	public const int OpenRoleMenu =2;
	public const int TutorialEnd  = 3;

	public const int MaxEquipmentLevel = 10;
	public const int MaxSkillLevel = 100;
	public const int MaxRoleLevelInStoryMode = 100;

	public const string NeedToPay = "k586";
	public const string Gold = "k580";
	public const string Diamond  = "k584";
	public const string NotEnough = "k585";
	public const string NeedMoreGold = "k598";
	public const string NeedMoreDiamonds = "k597";
	public const string BagFull = "k595";
	public const string FriendTip = "k596";
	public const string NeedToSelectEquipment = "k599";
	public const string EquipIntensifyFailed ="k600";
	public const string EquiTooHightLevel = "k601";
	public const string qianghuachenggong = "k602";
	public const string AtkUp = "k592";
	public const string DefUp = "k593";
	public const string HpUp = "k594";
	public const string shifoujinruguanqia = "k612";
	public const string shifouhuicheng = "k613";
	public const string tongguanjuqingguanqikejiesuo = "k614";
	public const string dengjimaohao = "k615";
	public const string mingchengmaohao = "k589";
	public const string pinzhimaohao = "k590";
	public const string miaoshumaohao = "k591";
	public const string xiaoguomaohao = "k618";
	public const string jinengmingmaohao = "k619";
	public const string gaijinengyimanji = "k617";
	public const string jinengshengjichenggong = "k616";
	public const string goumaitishi = "k587";
	public const string goumai = "k583";
	public const string chushou = "k240";
	public const string chushoutishi ="k579";
	public const string shangchang = "k582";
	public const string yishangchang = "k581";
	public const string qinggoumaijuese = "k588";
	public const string Buyed = "k620";
	public const string maxHaveLimits = "k621";
	public const string iTunesConnectFailed = "k622";
	public const string AskToResetClassicMode = "k627";
	public const string ResetClassicModeOk = "k628";
	public const string NeedMoreBombs = "k6";
	public const string UseBombs = "k7";
	public const string NeedMoreDoorKey = "k629";
	public const string yaoshi = "k630";
	public const string xueliangbuzu = "k632";
	public const string UseRebirthCross = "k633";
	public const string UseDoorKey = "k631";
	public const string HpIs = "k201";
	public const string AtkIs = "k199";
	public const string DefIs = "k202";
	public const string duifangshibukezhanshengde = "k644";
	public const string shifoujinruzhandou = "k250";
	public const string huode = "k645";

	public const string StoryMode = "StoryMode";
	public const string ClassicMode = "ClassicMode";

	/// <summary>
	/// Higher depth values draw over lower ones: background 0, then 1, 5, 6, and UI highest at 10.
	/// </summary>
	public const int bgDepth = 0;
	public const int bdDepth = 1;
	public const int caDepth = 5;
	public const int fxDepth = 6;	
	public const int uiDepth = 10;

	/// <summary>
	/// MoveController.GetDirection returns these direction codes. Undefined is -1 so that every
	/// real direction is 0 or more, and MoveController tests for it with direction &lt; 0.
	/// </summary>
	public const int Undefined = -1;
	public const int Up = 0;
	public const int Down = 1;
	public const int Left = 2;
	public const int Right = 3;

	//for map
	#region map 
	public const int Empty = 0;
	public const int Way = 0;
	public const int Building = 1;
	public const int Door = 2;
	public const int Item = 3;
	public const int Monster = 4;
	public const int Entrance = 5;
	public const int Npc = 6;
	public const int Events = 7;
	public const int Players = 8;
	public const int DengZhu = 9;
	
	/// <summary>
	/// The grid is 11 cells along x and 8 along y.
	/// </summary>
	public const int xCount = 11;
	public const int yCount = 8;
	
	public const int defaultSize = 93;
	public const int defaultDepth = 3;
	public const int mapHeightOffset = 0;
	public const int mapWidthOffset = 0;
	public const UIBasicSprite.Type spType = UIBasicSprite.Type.Sliced;
	public const float bossLerp = 0.3f;
	public const float monsterLerp = 0.6f;
	public const int scaleInMap = 55;
	public const int offsetYInMap = -25;
	public const int offsetZInMap = -5;
	#endregion

	public const string PlayedCartoon = "playedCartoon";

	/// <summary>
	/// The item ids are not declared in numeric order (9 is followed by 7, 5, 6). Values 1 to 3
	/// here also equal some direction and map codes, so compare them only within this group.
	/// </summary>
	public const int LanYaoShi  = 1;
	public const int HuangYaoShi = 2;
	public const int HongYaoShi = 3;
	public const int XianHua = 4;
	public const int HongBaoShi = 8;
	public const int LanBaoShi = 9;
	public const int XiaoShengMingYaoShi = 7;
	public const int DaShengMingYaoShui = 5;
	public const int ChaoJiShengMingYaoShui = 6;
	public const int RebirthCross = 1100;
	public const int EXPx2 = 1002;
	public const int GLODx2 = 2004;

	public const string KillMonster = "monster";

	public const string FirstMilitiaDialog = "minbing1Diaolog";

	//archive key
	public const string BattleTimes = "battleTimes";
	public const string UseSkillTimes = "skillTimes";
	public const string StageClearTimes = "stageClearTimes";
	public const string ExtractEquipmentTimes1 = "extractEquipmentTimes1";
	public const string ExtractEquipmentTimes2 = "extractEquipmentTimes2";
	public const string ExtractEquipmentTimes3 = "extractEquipmentTimes3";
	public const string ExtractEquipmentTimes4 = "extractEquipmentTimes4";

	//some defintion
	public const int TieJian = 20;
	public const int TieDun = 21;
	public const int FeiYi = 22;
	public const int DaJinBi = 23;
	public const int ShiZiJia = 24;
	public const int FeiXie = 25;
	public const int ChuTou = 26;
	public const int ShengShui = 27;
	public const int HaoJian = 28;
	public const int HaoDun = 29;
	public const int ShengJian = 30;
	public const int ShengDun = 31;
	public const int ShengGuangShu = 32;

	#region shop type
	/// <summary>
	/// Shop type codes start at 2; no 0 or 1 is declared here.
	/// </summary>
	public const int ShopF4 = 2;
	public const int ShopF12 = 3;
	#endregion
}
