/// <summary>
/// The soldier locations under the names the roster list compares against.
/// </summary>
public static class SoldierLocation
{
	/// <summary>
	/// On no helicopter, so free to be assigned to one.
	/// </summary>
	public const eSoldierLocation SL_Available = eSoldierLocation.AT_BASE;
}
