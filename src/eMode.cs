/// <summary>
/// The kind of mission played. The first six values index ObjectiveWidget's mode icons and the
/// middle dimension of LocaleHelper's scene table, so their order matches both: rescue, escort,
/// repair, extermination (zompods), reinforcement, tutorial. PlayerData15 counts plays by value.
/// </summary>
public enum eMode
{
	RESCUE = 0,
	ESCORT,
	REPAIR,
	EXTERMINATE,
	REINFORCEMENT,
	TUTORIAL,
	BOSS,

	/// <summary>
	/// The older name of the search and rescue mission, which LevelBootup15 still uses.
	/// </summary>
	SEARCH = RESCUE
}
