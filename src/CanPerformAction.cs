/*
 * Holds one flag. ExtractionArea deactivates any object inside it whose flag is set.
 */
using UnityEngine;

internal class CanPerformAction : MonoBehaviour
{
	public bool m_wantingAction;
}
