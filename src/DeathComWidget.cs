/*
 * Component with empty Awake and Update; it has no behaviour.
 */
using UnityEngine;

internal class DeathComWidget : MonoBehaviour
{
	#region unity

	private void Awake()
	{	
	}

	private void Update() 
	{
	}
	#endregion
}
