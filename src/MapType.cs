/// <summary>
/// Nine map kinds, numbered from XUZHANG 0 to NONE 8, which comes last.
/// </summary>
public enum MapType
{
    XUZHANG,
    DILAO,
    HUOSHAN,
    XUEDI,
    SHENLIN,
    CHENGBAO,
    TIANKONG,
    JINGDIANBAN,
    NONE
}
