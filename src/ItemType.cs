/// <summary>
/// Undefined is 0 and is the default. Later members are numbered by position up to PreciousBox at
/// 5.
/// </summary>
public enum ItemType
{
    //未定义
    Undefined,
    //装备
    Equips,
    //消耗道具
    Consumables,
    //任务道具
    Mission,
    //其他
    Other,
    //宝箱
    PreciousBox,
}
