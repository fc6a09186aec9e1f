/// <summary>
/// When a mission is played. The values index the last dimension of LocaleHelper's scene table,
/// where index 0 is the daytime scene and index 1 the night scene.
/// </summary>
public enum eTimeOfDay
{
	DAY = 0,
	NIGHT
}
