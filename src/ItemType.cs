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

    // Map item ids (NodeData.hashId of item tiles, ItemProfile.hashId), numbered as in Def.cs.
    // They share values with the categories above; only ids are compared with these.
    None = 0,
    KeyBlue = 1,
    KeyYellow = 2,
    KeyRed = 3,
    BigPortionRed = 5,
    SmallPortionRed = 7,
    // Story gems: the red one adds attack, the blue one defence.
    Atk = 8,
    Def = 9,
    // Classic gems by colour; the classic controller gives the blue one attack.
    BigRed = 8,
    BigBlue = 9,
    Gem1 = 20,
    Gem2 = 21,
    UpLv = 22,
    Coin = 23,
    RandAbility = 24,
    Shoe = 25,
    Diamond = 27,
    Gem3 = 28,
    Gem4 = 29,
    Gem5 = 30,
    Gem6 = 31,
    Book = 32,
}
