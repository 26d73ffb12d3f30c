/// <summary>
/// Face accessories of the makeup microgame.
/// </summary>
public enum MakeupItemType
{
	GAS_MASK,
	CAT_MASK,
	OPERA_MASK,
	EYE_BANDAGE,
	EYE_PATCH,
	SHADES,
	MOUTH_COVER,
	FAKE_LIPS,
	PACIFIER
}
