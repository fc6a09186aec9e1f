/*
 * Marks a world object with help text for HelpManager, joining it while enabled and leaving it
 * when disabled; GetText prefers the localised entry when an ID is set.
 */
using UnityEngine;

public class HelpPopup : MonoBehaviour
{
	public string m_helpText = string.Empty;
	public string m_localizeTextID = string.Empty;
	public string m_groupID = string.Empty;
	
	private void OnEnable()
	{
		// A popup enabled before HelpManager's Awake sets the instance is not registered.
		if (HelpManager.Instance())
		{
			HelpManager.Instance().Register(this);
		}
	}
	
	private void OnDisable()
	{
		if (HelpManager.Instance())
		{
			HelpManager.Instance().Unregister(this);
		}
	}

	public string GetText()
	{
		if (!string.IsNullOrEmpty(m_localizeTextID) && Localization.instance != null)
		{
			return Localization.instance.Get(m_localizeTextID);
		}
		return m_helpText;
	}
}
