/// <summary>
/// A queued HUD message of MessageManager2d: its text, how long it shows (seconds) and the id
/// that lets it be changed while queued.
/// </summary>
public struct StaticMessage
{
	public int id;
	public string text;
	public float time;
}
