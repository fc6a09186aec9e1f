/*
 * Opens the cloud save UI on press-down while the component is enabled.
 */
using UnityEngine;

public class R2NetworkButton : MonoBehaviour
{
	private void OnPress(bool isPressed)
	{
		if (base.enabled && isPressed)
		{
			CloudSaveManager.Instance().OpenUI();
		}
	}
}
