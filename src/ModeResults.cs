using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the mission's mode achieved, handed to CurrentMissionResults when the mission ends. The
/// share of the objective completed gives the medal (GetResult) and the share of the mission
/// rewards paid (GetRewardPercentage); the mode's panels show it on the results screen, which pays
/// the war points, rewards and XP, and ApplyResults carries it over to the globe afterwards.
/// </summary>
public abstract class ModeResults
{
	/// <summary>
	/// Share of the objective from which a mission earns silver; below it the mission failed.
	/// </summary>
	private const float SILVER_SHARE = 0.5f;

	/// <summary>
	/// Shares this close to 1 count as the whole objective, so float sums still earn gold.
	/// </summary>
	private const float COMPLETE_TOLERANCE = 0.0001f;

	/// <summary>
	/// How much of the objective was completed, from 0 to 1.
	/// </summary>
	protected abstract float GetCompletedShare();

	/// <summary>
	/// GOLD for the whole objective, SILVER from SILVER_SHARE of it, else FAILED. An unlock mission
	/// gives its equipment only for the whole objective, so for it anything short of gold fails.
	/// </summary>
	public eModeResult GetResult( bool isUnlockMission )
	{
		float share = GetCompletedShare();
		if( share >= 1.0f - COMPLETE_TOLERANCE )
		{
			return eModeResult.GOLD;
		}

		if( !isUnlockMission && share >= SILVER_SHARE )
		{
			return eModeResult.SILVER;
		}

		return eModeResult.FAILED;
	}

	/// <summary>
	/// The share of the mission rewards earned: the share of the objective completed, or nothing
	/// when that is too little for a medal.
	/// </summary>
	public float GetRewardPercentage()
	{
		if( GetResult( false ) == eModeResult.FAILED )
		{
			return 0.0f;
		}

		return Mathf.Clamp01( GetCompletedShare() );
	}

	/// <summary>
	/// Adds, in order, the results screen panels (prefab names) that show this mode's results.
	/// </summary>
	public abstract void GetPanelsList( ref List<string> panels );

	/// <summary>
	/// Carries the results over to the globe when the player leaves the results screen, before the
	/// location hears that its mission finished. Soldiers are settled by CurrentMissionResults;
	/// modes whose outcome changes nothing on the globe keep this.
	/// </summary>
	public virtual void ApplyResults( bool teamExtracted )
	{
	}
}
