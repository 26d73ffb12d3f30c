/// <summary>
/// What a station does to a zombie; every type but STRETCHER and CASKET has a microgame.
/// </summary>
public enum StationType
{
    STRETCHER,
    CHEMICALZ,
    BONEFIX,
    FEEDING,
    CLEANSING,
    TOOTHBRUSH,
    PICTURE,
    FLOWER,
    MAKEUP,
    CASKET
}
