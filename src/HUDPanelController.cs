/*
 * Controls the in-game HUD and is reached through a static instance set in Awake. Awake collects
 * the game panels, overlay panels, dialogs and tutorial widget under this object, enables every
 * game panel and hides all overlays. Widget callbacks switch between the gameplay view, map,
 * pause, tutorial and revive screens. They mute audio while an overlay shows and restore the SFX
 * volume from player preferences when it closes. Pause and revive add a zero time-scale pause
 * request under their panel's GameObject and remove it with the same object. Update maps the
 * Escape key onto closing whichever overlay takes priority.
 */
using UnityEngine;

class HUDPanelController : MonoBehaviour
{
    /// <summary>
    /// Holds the last HUDPanelController to run Awake; it stays null before that, so an Instance()
    /// call made earlier returns null.
    /// </summary>
    private static HUDPanelController g_instance = null;
    public static HUDPanelController Instance()
    {
        return g_instance;
    }

    private UIPanel m_pausePanel;
    private UIPanel[] m_gamePanels;
    private UIPanel m_mapPanel;
    private UIPanel m_tutorialPanel;
    private RevivePanel m_revivalPanel;
    private ConfirmQuitDialog m_quitDialog;
    private ConfirmSpendGoldDialog m_spendGoldDialog;
    private TutorialWidget m_tutorials;

    void Awake()
    {
        g_instance = this;

        // Get the panels we're interested in.
        Transform trn =  transform.FindChild( "GamePanel" );
        // Passing true includes inactive children, so panels under GamePanel that start hidden are
        // still collected.
        m_gamePanels = trn.GetComponentsInChildren<UIPanel>(true);
        m_pausePanel = GameObjectUtils.GetChildComponent<UIPanel>(transform, "PausePanel");
        m_mapPanel = GameObjectUtils.GetChildComponent<UIPanel>(transform, "MapPanel");
        m_tutorialPanel = GameObjectUtils.GetChildComponent<UIPanel>(transform, "TutorialPanel");
		m_revivalPanel = GameObjectUtils.GetChildComponent<RevivePanel>(transform, "RevivePanel");

        // Get the Dialogs
        m_quitDialog = gameObject.GetComponentInChildren<ConfirmQuitDialog>();
        m_spendGoldDialog = gameObject.GetComponentInChildren<ConfirmSpendGoldDialog>();

        // Get the Tutorial.
        m_tutorials = gameObject.GetComponentInChildren<TutorialWidget>();

        // Set all panels active by default
        foreach( UIPanel panel in m_gamePanels )
        {
            panel.enabled = true;
        }

        // Game panels are toggled by enabling the UIPanel component, while these overlays and
        // dialogs are toggled by activating their whole hierarchy.
        GameObjectUtils.SetActiveRecursively(m_mapPanel.gameObject, false);
        GameObjectUtils.SetActiveRecursively(m_pausePanel.gameObject, false);
        GameObjectUtils.SetActiveRecursively(m_tutorialPanel.gameObject, false);
        GameObjectUtils.SetActiveRecursively(m_revivalPanel.gameObject, false);
        GameObjectUtils.SetActiveRecursively(m_quitDialog.gameObject, false);
		GameObjectUtils.SetActiveRecursively(m_spendGoldDialog.gameObject, false);
    }

    #region CALLBACKS - THESE ARE USED BY WIDGETS
    private void OnMapOpenClicked()
    {
        InGameMap.Instance().EnableMap();
        // Sound is muted while the map is open; OnMapCloseClicked restores the saved SFX volume,
        // not whatever mix was set before.
        AudioManager.Instance().SetMix(0f);
        // Turn other panels off
        foreach (UIPanel panel in m_gamePanels)
        {
            panel.enabled = false;
        }
        GameObjectUtils.SetActiveRecursively(m_mapPanel.gameObject, true);
    }

    private void OnMapCloseClicked()
    {
        InGameMap.Instance().DisableMap();
        AudioManager.Instance().SetMix(PlayerPreferences.Instance().m_sfxVolume);
        // Turn other panels back on
        GameObjectUtils.SetActiveRecursively(m_mapPanel.gameObject, false);
        foreach(UIPanel panel in m_gamePanels)
        {
            panel.enabled = true;
        }
    }

    private void OnPauseClicked()
    {
        // Do not open pause menu if tutorial is open.
        if (m_tutorialPanel.gameObject.activeInHierarchy) return;

        MessageManager2d.Instance().Clear();
        MessageManager3d.Instance().Clear();

        AudioManager.Instance().SetMix(0f); // Mutes the sound. Range 0-1.

        // A time scale of 0 freezes gameplay; OnUnpauseClicked passes the same pause panel
        // GameObject to RemovePauseRequest.
        TimeScaleController.Instance().AddPauseRequest(m_pausePanel.gameObject, 0f);

        GameObjectUtils.SetActiveRecursively(m_pausePanel.gameObject, true);
    }

    private void OnUnpauseClicked()
    {
        AudioManager.Instance().SetMix(PlayerPreferences.Instance().m_sfxVolume);

        TimeScaleController.Instance().RemovePauseRequest(m_pausePanel.gameObject);
        GameObjectUtils.SetActiveRecursively(m_pausePanel.gameObject, false);
    }

    private void OnTutorialClicked()
    {
        // Swaps pause for the tutorial panel without removing the pause request, so time stays
        // frozen until OnUnpauseClicked runs after the tutorial returns to the pause panel.
        GameObjectUtils.SetActiveRecursively(m_pausePanel.gameObject, false);
        GameObjectUtils.SetActiveRecursively(m_tutorialPanel.gameObject, true);
    }

    private void OnTutorialContinueClicked()
    {
        GameObjectUtils.SetActiveRecursively(m_tutorialPanel.gameObject, false);
        GameObjectUtils.SetActiveRecursively(m_pausePanel.gameObject, true);
    }

	public void ShowRevivePanel(int soldierIndex, LocalPlayer player, Health health)
	{
        // Do not open revive panel if tutorial is open.
        if (m_tutorialPanel.gameObject.activeInHierarchy) return;

        MessageManager2d.Instance().Clear();
        MessageManager3d.Instance().Clear();

        AudioManager.Instance().SetMix(0f); // Mutes the sound. Range 0-1.
        // As with pause, the revive panel's GameObject is registered with scale 0, and
        // CloseRevivalPanel removes the request with the same object.
        TimeScaleController.Instance().AddPauseRequest(m_revivalPanel.gameObject, 0f);
        GameObjectUtils.SetActiveRecursively(m_revivalPanel.gameObject, true);
		// Init fills the cost, level and name labels for the dead soldier after the panel is
		// activated.
		m_revivalPanel.Init( soldierIndex, player,  health );
	}
	
	public void CloseRevivalPanel()
	{
        AudioManager.Instance().SetMix(PlayerPreferences.Instance().m_sfxVolume);
        TimeScaleController.Instance().RemovePauseRequest(m_revivalPanel.gameObject);
		GameObjectUtils.SetActiveRecursively(m_revivalPanel.gameObject, false);
	}
	
	public bool IsRevivalPanelShowing()
	{
		return m_revivalPanel.gameObject.activeInHierarchy;
	}
	
	public void SpendGold( ConfirmSpendGoldDialog.SpendGoldCallback callback )
	{
		// The dialog only receives the callback; each widget gets true or false through it and
		// does the gold spend itself.
		m_spendGoldDialog.Init( callback );
	}
	#endregion

	/// <summary>
	/// Each Escape press closes only the first match in a fixed order: quit dialog, gold purchase
	/// dialog, map, spawned tutorial, tutorial panel, pause, revive, help popup, hint message. Only
	/// when none of these is open does it show and initialise the quit dialog, so a second Escape
	/// closes that dialog again.
	/// </summary>
	void Update()
    {
        if ( Input.GetKeyDown( KeyCode.Escape ) )
        {
            if (m_quitDialog.gameObject.activeInHierarchy)
            {
                GameObjectUtils.SetActiveRecursively(m_quitDialog.gameObject, false);
            }
            else if (InGameGoldIAPDialog.Instance().IsShowing())
            {
                InGameGoldIAPDialog.Instance().OnCloseClicked();
            }
            else if (m_mapPanel.gameObject.activeInHierarchy)
            {
                OnMapCloseClicked();
            }
            else if (m_tutorials.IsShowingTutorial())
            {
                // Spawned tutorials are checked before the tutorial panel, so a tutorial instance
                // closes before the panel itself.
                m_tutorials.CloseTutorial();
            }
            else if (m_tutorialPanel.gameObject.activeInHierarchy)
            {
                OnTutorialContinueClicked();
            }
            else if (m_pausePanel.gameObject.activeInHierarchy)
            {
                OnUnpauseClicked();
            }
						
			else if ( m_revivalPanel.gameObject.activeInHierarchy )
			{
				// Escape on the revive panel abandons the soldier rather than just hiding the
				// panel.
				m_revivalPanel.OnAbandonClicked();
			}
            else if (HudHelpPopUp.Instance().IsShowing())
            {
                HudHelpPopUp.Instance().Close();
            }
			// Having this after the HudHelpPopUp results in the quit dialog being shown atop the
			// control info, instead of the other way around.
			else if ( HintBar.Instance().IsShowingMessage() )
			{
				HintBar.Instance().KillMessage();
			}
            else
            {
                GameObjectUtils.SetActiveRecursively(m_quitDialog.gameObject, true);
                m_quitDialog.Init();
            }
        }
    }
}
