using UnityEngine;

/// <summary>
/// Where the squad is being told to shoot, for the cursor drawn over it: the spot the player aims
/// at, while the player is aiming.
/// </summary>
public class TargetArea : MonoBehaviour
{
	public Vector3 GetPosition()
	{
		PlayerControls controls = PlayerControls.Instance();
		return controls != null ? controls.m_shootTargetPosition : transform.position;
	}

	public bool IsShooting()
	{
		PlayerControls controls = PlayerControls.Instance();
		return controls != null && controls.m_wantsToShoot;
	}
}
