/// <summary>
/// Kinds of piece on the match-three board; NONE marks an empty cell.
/// </summary>
public enum MatchThreeObjType {
	NONE,
	BOMB,
	CHAIR,
	COFFIN,
	FREEZER,
	PIANO,
	HAMMER,
	TABLE,
	TV,
	ZOMBIE
}
