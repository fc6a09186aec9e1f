/*
 * Shows one civilian's outcome. Init hides whichever of the SuccessState or FailState children
 * does not match alive, and writes characterLabel into the CivilianLabel under the matching state.
 * The text is skipped if that state has no such label.
 */
using UnityEngine;

public class CivilianResultWidget : MonoBehaviour
{
	public void Init(bool alive, string characterLabel)
	{
		GameObject failStateGO = GameObjectUtils.FindChildGameObject(transform, "FailState");
		GameObject successStateGO = GameObjectUtils.FindChildGameObject(transform, "SuccessState");

		if (alive)
		{
			GameObjectUtils.SetActiveRecursively(failStateGO, false);

			UILabel widget = GameObjectUtils.GetChildComponent<UILabel>(successStateGO.transform, "CivilianLabel");

			if (widget != null)
			{
				widget.text = characterLabel;
			}
		}
		else
		{
			GameObjectUtils.SetActiveRecursively(successStateGO, false);

			UILabel widget = GameObjectUtils.GetChildComponent<UILabel>(failStateGO.transform, "CivilianLabel");

			if (widget != null)
			{
				widget.text = characterLabel;
			}
		}
	}
}
