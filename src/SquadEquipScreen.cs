/*
 * The back and confirm click handlers are empty, so both clicks do nothing.
 */
using UnityEngine;

internal class SquadEquipScreen : MonoBehaviour
{
	private void OnBackClicked()
	{
	}

	private void OnConfirmClicked()
	{
	}
}
