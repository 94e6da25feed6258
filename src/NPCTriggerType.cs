/// <summary>
/// NPC行为
/// </summary>
public enum NPCTriggerType
{
    #region 普通

    /// <summary>
    /// 对话
    /// </summary>
    Dialog,
    /// <summary>
    /// 战斗
    /// </summary>
    Battle,
    /// <summary>
    /// 传送
    /// </summary>
    Transmission,
    /// <summary>
    /// 任务
    /// </summary>
    Mission,
    /// <summary>
    /// 商店
    /// </summary>
    Shop,
    /// <summary>
    /// 其他
    /// </summary>
    Other,

    #endregion

    #region 异变商店

    /// <summary>
    /// No values are set explicitly, so regions only group names. This member is 6, and adding one
    /// earlier shifts everything below.
    /// </summary>
    SetAsWay,

    /// <summary>
    /// 攻击力提升30
    /// </summary>
    UpAtk30,

    /// <summary>
    /// 防御力提升30
    /// </summary>
    UpDef30,

    /// <summary>
    /// 经验减少500换取攻击力提升120
    /// </summary>
    Exp500ToAtk120,

    /// <summary>
    /// 金币减少500换取防御力提升120
    /// </summary>
    Glod500ToDef120,

    #endregion

    #region 任务使用

    /// <summary>
    /// The mission-use region starts at 11. Members up to MissionDialog follow by position.
    /// </summary>
    AddMissionParamValue,

    /// <summary>
    /// 打开黑市
    /// </summary>
    OpenDarkShop,

    /// <summary>
    /// 寻找某个NPC
    /// </summary>
    MissionFindNPC,

    /// <summary>
    /// 被找到
    /// </summary>
    MissionNPCBeFound,

    /// <summary>
    /// 打败指定怪物1只
    /// </summary>
    MissionBeatMonster,

    /// <summary>
    /// 打败指定怪物多只
    /// </summary>
    MissionBeatMonsterMultiple,

    /// <summary>
    /// 寻找指定道具
    /// </summary>
    MissionFindItem,

    /// <summary>
    /// 寻找多个道具
    /// </summary>
    MissionFindItemMultiple,

    /// <summary>
    /// MissionDialog is the last member, at 19. Members appended after it leave earlier values
    /// unchanged.
    /// </summary>
    MissionDialog,

    #endregion
}
