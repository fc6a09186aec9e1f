/*
 * Lists the leaderboard categories and offers a static post call that only writes the chosen
 * category to the Unity log.
 */
using UnityEngine;

public class Leaderboards : MonoBehaviour
{
	public enum eLeaderboard
	{
		CREDITS_EARNED,
		SUCCESSFUL_MISSIONS,
		SCIENTISTS_SAVED,
		WEAPONS_INSTALLATIONS_REPAIRED,
		ENEMIES_KILLED,
		SOLDIERS_ESCORTED,
		EXPLOSIVE_KILLS,
		SKILL_SHOTS,
		SPECIAL_WEAPON_KILLS,

		/// <summary>
		/// Equals the number of categories above, so it stays last.
		/// </summary>
		NUM_LEADERBOARDS
	}

	public static void Post(eLeaderboard id, int result)
	{
		Debug.Log("Post leaderboard " + id);
	}
}
