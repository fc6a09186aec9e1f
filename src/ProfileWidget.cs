/*
 * Drives one save-slot button. On Start it shows the slot's player name and shows the delete
 * button only when that slot holds a profile. Deleting clears the slot, shows an empty label and
 * hides the button.
 */
using UnityEngine;

class ProfileWidget : MonoBehaviour
{
	public int m_slot = 0;
	
	private UILabel m_nameLabel;
	private GameObject m_deleteButton;

	private void Awake()
	{
		// The name label is the UILabel under the LoadButton child, so SetName changes that
		// button's text.
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "LoadButton");
		m_deleteButton = GameObjectUtils.FindChildTransform(transform, "DeleteButton").gameObject;
	}

	private void Start()
	{
		if (ProfileManager.Instance() != null)
		{
			m_nameLabel.text = ProfileManager.Instance().GetPlayerName(m_slot);
			GameObjectUtils.SetActiveRecursively(m_deleteButton, ProfileManager.Instance().ProfileExists(m_slot));
		}
	}

	public void SetName( string text )
	{
		m_nameLabel.text = text;
	}

	private void OnDeleteClicked()
	{
		ProfileManager.Instance().Delete( m_slot );
		
		if( BuildSettings.UseLocalisedStrings() )
		{
			m_nameLabel.text = Localization.instance.Get( "TEXT_Profile_Empty" );
		}
		else 
		{ 
			m_nameLabel.text = "Empty"; 
		}
		
		GameObjectUtils.SetActiveRecursively( m_deleteButton, false );
	}
}
