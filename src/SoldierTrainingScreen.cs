/*
 * Training view for one soldier. Init caches the soldier's level, resets the level-up animations
 * and particles, and broadcasts the soldier to child widgets. Update then polls the soldier every
 * frame: it refreshes the name, reformats the available XP only when it changes, and plays the
 * level-up animation, scanner animation and sparks when the level differs from the one shown.
 */
using UnityEngine;

internal class SoldierTrainingScreen : MonoBehaviour 
{
	private UILabel m_availableXPLabel;
	private UILabel m_soldierLevelLabel;
	private UILabel m_soldierNameLabel;
	private Animation m_levelUpAnimation;
	private Animation m_scannerAnimation;
	private GameObject m_levelUpParticles;

	private SoldierData m_soldier;
	/// <summary>
	/// Starts at -1 so the first Update refreshes the XP label.
	/// </summary>
	private int m_showingXP = -1;
	private int m_showingLevel = -1;

	#region unity	
	private void Awake()
	{
		m_availableXPLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "XPAvailableLabel");
		m_soldierLevelLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "SoldierLevelLabel");
		m_soldierNameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel");
		GameObject levelObject = GameObjectUtils.FindChildGameObject(transform, "Level");

		m_levelUpAnimation = levelObject.animation;
		m_levelUpParticles = GameObjectUtils.FindChildGameObject(levelObject.transform, "Sparks");

		GameObject scanner = GameObjectUtils.FindChildGameObject(transform, "SoldierUpgradeScanner");
		m_scannerAnimation = scanner.animation;
	}

	public void Init(SoldierData soldier)
	{
		m_soldier = soldier;
		// The level is cached here so a level the soldier already has does not trigger the
		// level-up effects. Levels are shown one-based: stored 0 shows "1".
		m_showingLevel = m_soldier.GetLevel();
		m_soldierLevelLabel.text = "" + (m_showingLevel + 1);
		GameObjectUtils.SetActiveRecursively(m_levelUpParticles, false);

		// Stop and Rewind return both animations to their first frame, so an effect from a
		// previous soldier does not linger.
		m_levelUpAnimation.Stop();
		m_levelUpAnimation.Rewind();
		m_scannerAnimation.Stop();
		m_scannerAnimation.Rewind();
		
		GameObjectUtils.SendMessageToChildren(transform, "OnSetSoldier", m_soldier, true);
	}

	private void Update()
	{
		if( m_soldier != null )
		{
			m_soldierNameLabel.text = m_soldier.GetName();
			if( m_showingXP != m_soldier.GetAvailableXP() )
			{
				m_showingXP = m_soldier.GetAvailableXP();
				m_availableXPLabel.text = NGUIUtils.GetNiceNumber(m_showingXP);
			}
			if( m_showingLevel != m_soldier.GetLevel() )
			{
				m_showingLevel = m_soldier.GetLevel();
				m_soldierLevelLabel.text = "" + (m_showingLevel + 1);
				m_levelUpAnimation.Play();
				m_scannerAnimation.Play();
				GameObjectUtils.SetActiveRecursively(m_levelUpParticles, true);
			}
		}
	}
	#endregion
}
