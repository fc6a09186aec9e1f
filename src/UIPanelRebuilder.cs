using UnityEngine;

/// <summary>
/// Makes the UIPanels on and below its object rebuild their geometry, for widgets that changed
/// while hidden. A panel rebuilds when it is switched off and on again.
/// </summary>
public class UIPanelRebuilder : MonoBehaviour
{
	public void Rebuild()
	{
		foreach (UIPanel panel in gameObject.GetComponentsInChildren<UIPanel>())
		{
			if (panel.enabled)
			{
				panel.enabled = false;
				panel.enabled = true;
			}
		}
	}
}
