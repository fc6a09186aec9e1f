/// <summary>
/// Where a soldier is: at base (on no helicopter, free to assign), on a helicopter that is at its
/// outpost, on a helicopter that is away on a mission, or dead.
/// </summary>
public enum eSoldierLocation
{
	AT_BASE = 0,
	ON_HELICOPTER,
	ON_MISSION,
	DEAD
}
