/*
 * Offers to revive a dead soldier and is filled by HUDPanelController.ShowRevivePanel through
 * Init. Reviving spends the shown gold cost; only if that succeeds does it revive the Health, tell
 * LocalSoldierController and close the panel. Abandoning reports the soldier as not revived and
 * closes the panel. Closing goes through HUDPanelController, which removes the pause request and
 * restores the audio mix.
 */
using UnityEngine;

class RevivePanel : MonoBehaviour
{
    /// <summary>
    /// Stays -1 until Init runs; it is passed back to LocalSoldierController on revive or abandon.
    /// </summary>
    int m_soldierIndex = -1;
    private	UILabel m_goldLabel;
	private	UILabel m_levelLabel;
	private	UILabel m_nameLabel;

	int m_goldCost;
    int m_soldierLevel;
	Health m_soldierHealth;
  
    void Awake()
    {
		m_goldLabel = GameObjectUtils.GetChildComponent< UILabel >( transform, "ReviveButton" );
		m_levelLabel = GameObjectUtils.GetChildComponent< UILabel >( transform, "LevelLabel" );
		m_nameLabel = GameObjectUtils.GetChildComponent< UILabel >( transform, "SoldierNameLabel" );
    }

    public void Init(int soldierIndex, LocalPlayer player, Health health)
    {
		SoldierData data = player.GetSoldierData();

		m_soldierHealth = health;
        m_soldierIndex = soldierIndex;
        m_soldierLevel = data.GetLevel();
		// Premium soldiers cost 1 gold; all other soldiers cost the level-based killed-soldier
		// price.
		if ( data.IsPremium() )
		{
			m_goldCost = 1;
		}
		else
		{
			m_goldCost = ZomberryParams.Instance().GetKilledSoldierCost( data.GetLevel() );
		}
		m_goldLabel.text = string.Empty + m_goldCost;
		m_levelLabel.text = string.Empty + data.GetLevel();
		m_nameLabel.text = data.GetName();
    }

    void OnReviveClicked()
    {
        if (InGameGoldIAPDialog.Instance().SpendZomberries(m_goldCost, "InGame Revive Lv" + m_soldierLevel))
        {
            m_soldierHealth.Revive();
            LocalSoldierController.Instance().SoldierRevived(m_soldierIndex);
            HUDPanelController.Instance().CloseRevivalPanel();
        }
    }

    public void OnAbandonClicked()
    {
        LocalSoldierController.Instance().SoldierNotRevived(m_soldierIndex);
        HUDPanelController.Instance().CloseRevivalPanel();
    }
}
