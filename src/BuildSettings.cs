using UnityEngine;

/// <summary>
/// Compile-time build flags. The other switches all follow IsRelease.
/// </summary>
public class BuildSettings
{
	/// <summary>
	/// Returns the current game version.
	/// </summary>
	/// <returns>The game version.</returns>
	public static string GameVersion()
	{
		return "1.3.1";	
	}
	
	/// <summary>
	/// Is this a release build?
	/// </summary>
	/// <returns><c>true</c>, if release, <c>false</c> otherwise.</returns>
	public static bool IsRelease()
	{
		// With this true, missions are never simulated, the marketing check is skipped and
		// production servers are used.
		return true;
	}

	/// <summary>
	/// Should mission results be simulated? (This is when you don't shoot 
	/// down helicopters).
	/// </summary>
	/// <returns><c>true</c>, if results are simulated, <c>false</c> otherwise.</returns>
	public static bool SimulateMissions()
	{
		if (IsRelease())
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Is the app currently configured for a developer connected to the 
	/// Marketing sandbox, rather than the Dev one?
	/// </summary>
	/// <returns><c>true</c>, if it is a Marketing sandbox build, <c>false</c> otherwise.</returns>
	public static bool IsMarketingBuild()
	{
		if (IsRelease())
		{
			return false;
		}
		
		// Case-insensitive match against the trimmed player name "Dev".
		return (string.Compare(ProfileManager.Instance().GetPlayerName().Trim(), "Dev", true) == 0);
	}
	
	public static bool UseProductionServers()
	{
		if (IsRelease())
		{
			return true;
		}
		
		return false;
	}
	
	public static bool UseLocalisedStrings()
	{
		return true;
	}
	
	public static bool EnableCloudBackup()
	{
		return true;
	}
}
