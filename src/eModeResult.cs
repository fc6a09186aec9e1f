/// <summary>
/// The medal a mission earns: FAILED when its objective was missed, SILVER for part of it and GOLD
/// for all of it.
/// </summary>
public enum eModeResult
{
	FAILED = 0,
	SILVER,
	GOLD
}
