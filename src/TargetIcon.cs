using UnityEngine;

/// <summary>
/// The icon left on a target the squad has locked on to. Icons from the reticles' pool are marked
/// m_isPooled and go back to it when removed; others are only hidden.
/// </summary>
public class TargetIcon : MonoBehaviour
{
	public bool m_isPooled = false;

	public void RemoveIcon()
	{
		if (TargetReticles.Instance() != null)
		{
			TargetReticles.Instance().RemoveTargetIcon(transform.parent, this);
		}
		else
		{
			GameObjectUtils.ToggleRendering(transform, false);
		}
	}
}
