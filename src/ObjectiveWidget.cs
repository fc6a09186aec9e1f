/*
 * Singleton HUD widget that shows the primary objective text and one game-mode icon. SetIcon
 * activates the icon whose slot matches the eMode value and hides the rest, and OnEnable replays
 * the last mode after the widget is re-enabled.
 */
using UnityEngine;

class ObjectiveWidget : MonoBehaviour
{
	private static ObjectiveWidget g_instance = null;
	public static ObjectiveWidget Instance()
	{
		return g_instance;
	}
	
	private UILabel m_primaryObjectiveLabel;
    /// <summary>
    /// Slot order must follow the eMode integer values, because SetIcon compares each index with
    /// (int)mode; a mode outside 0 to 5 hides every icon.
    /// </summary>
    private GameObject [] m_modeIcons = new GameObject[ 6 ];
    private eMode m_modeIcon;
	
	void Awake()
	{
		g_instance = this;
		
		m_primaryObjectiveLabel = GameObjectUtils.GetChildComponent< UILabel >( transform, "PrimaryLabel" );
        m_primaryObjectiveLabel.text = string.Empty;
    			
        m_modeIcons[ 0 ] = GameObjectUtils.FindChildGameObject( transform, "RescueIcon" );
        m_modeIcons[ 1 ] = GameObjectUtils.FindChildGameObject( transform, "EscortIcon" );
        m_modeIcons[ 2 ] = GameObjectUtils.FindChildGameObject( transform, "RepairIcon" );
        m_modeIcons[ 3 ] = GameObjectUtils.FindChildGameObject( transform, "ZomPodIcon" );
        m_modeIcons[ 4 ] = GameObjectUtils.FindChildGameObject( transform, "ReInforcementIcon" );
        m_modeIcons[ 5 ] = GameObjectUtils.FindChildGameObject( transform, "TutorialIcon" );
	}

    void OnEnable()
    {
        // Before any SetIcon call, m_modeIcon holds the enum default, whose integer value is 0, so
        // the first icon shows.
        SetIcon(m_modeIcon);
    }

    public void SetIcon(eMode mode)
    {
        m_modeIcon = mode;
        for (int i = 0; i < m_modeIcons.Length; ++i)
        {
            GameObjectUtils.SetActiveRecursively(m_modeIcons[i], (i == (int)mode));
        }
    }

    public void SetPrimaryText(string text)
    {
        m_primaryObjectiveLabel.text = text;
    }
}
