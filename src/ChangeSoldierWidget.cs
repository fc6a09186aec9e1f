/*
 * Shows the current soldier's name and up to four health bars, ordered from the current leader
 * onwards, and changes the leader when clicked. Start caches each soldier from
 * LocalSoldierController and sets its bar straight away. Update rebuilds the leader-first Health
 * order whenever LocalPlayer.Instance() changes, then eases every bar toward its health.
 * OnChangeSoldierClicked removes inactive soldiers and asks the controller to make the next one
 * the leader.
 */
using UnityEngine;
using System.Collections.Generic;

class ChangeSoldierWidget : MonoBehaviour
{
	private LocalPlayer m_soldier = null;
	
	UILabel m_nameLabel;

	private int m_numSoldiers;
	/// <summary>
	/// Soldiers in controller order. The click handler removes inactive ones, so this list can
	/// become shorter than m_numSoldiers.
	/// </summary>
	private List<LocalPlayer> m_soldierLoop = new List<LocalPlayer>(4);

	private UISlider[] m_soldiersHealthBars = new UISlider[4];
	private Health[] m_soldiersHealth = new Health[4];
	
	void Awake()
	{
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel");
		
		m_soldiersHealthBars[0] = GameObjectUtils.GetChildComponent<UISlider>(transform, "01HealthBar");
		m_soldiersHealthBars[1] = GameObjectUtils.GetChildComponent<UISlider>(transform, "02HealthBar");
		m_soldiersHealthBars[2] = GameObjectUtils.GetChildComponent<UISlider>(transform, "03HealthBar");
		m_soldiersHealthBars[3] = GameObjectUtils.GetChildComponent<UISlider>(transform, "04HealthBar");
		
		foreach(var healthBar in m_soldiersHealthBars)
		{
			healthBar.sliderValue = 0.0f;
		}
		
	}
	
	void Start()
	{
		m_numSoldiers = LocalSoldierController.Instance().GetNumSoldiers();
		
		for (int i = 0; i < m_numSoldiers; i++)
		{
			m_soldierLoop.Add(LocalSoldierController.Instance().GetSoldier(i));
			if (i < m_soldiersHealthBars.Length)
			{
				 m_soldiersHealthBars[i].sliderValue = LocalSoldierController.Instance().GetSoldierHealth(i).GetHealth();
			}
		}
	}

	void Update()
	{
		// Update the HUD to the currently selected soldier
		if (m_soldier != LocalPlayer.Instance())
		{
			m_soldier = LocalPlayer.Instance();
			
			// Build the list of soldiers in current leader first order
			int currLeaderIndex = GetCurrentLeaderIndex();
			int dstIndex = 0;
			// Rotates the loop so the leader comes first: with four soldiers and the leader at
			// index 2, the slots get soldiers 2, 3, 0, 1.
			for (int srcIndex = currLeaderIndex; srcIndex < m_soldierLoop.Count; ++srcIndex)
			{
				if (dstIndex < m_soldiersHealth.Length) m_soldiersHealth[dstIndex] = m_soldierLoop[srcIndex].GetComponent<Health>();
				dstIndex ++;
			}
			for (int srcIndex = 0; srcIndex < currLeaderIndex; ++srcIndex)
			{
				if (dstIndex < m_soldiersHealth.Length) m_soldiersHealth[dstIndex] = m_soldierLoop[srcIndex].GetComponent<Health>();
				dstIndex ++;
			}			
			
			UpdateView(); 
		}
		
		for (int i = 0; i < m_numSoldiers && i < m_soldiersHealthBars.Length; i++)
		{
			// MoveTowards with a step of Time.deltaTime moves a bar by at most one unit per
			// second, so a drop from 1.0 to 0.5 takes half a second.
			m_soldiersHealthBars[i].sliderValue =  Mathf.MoveTowards(m_soldiersHealthBars[i].sliderValue, m_soldiersHealth[i].GetHealth(), Time.deltaTime);
		}
	}
	
	private void UpdateView()
	{
		m_nameLabel.text = m_soldier.GetSoldierData().GetName();
	}
	
	void OnChangeSoldierClicked()
	{
		// Runs backwards so that RemoveAt does not shift entries that are not yet checked.
		for (int i = m_soldierLoop.Count - 1; i >= 0; --i)
		{
			if (m_soldierLoop[i].gameObject.activeInHierarchy == false)
			{
				m_soldierLoop.RemoveAt(i);
			}
		}
		
		if (m_soldierLoop.Count == 0)
		{
			return;
		}

		int currentIndex = GetCurrentLeaderIndex();
				
		currentIndex++;

		if (currentIndex >= m_soldierLoop.Count)
		{
			currentIndex = 0;
		}
		LocalSoldierController.Instance().SetLeader(m_soldierLoop[currentIndex].GetSoldierIndex());
	}
	
	private int GetCurrentLeaderIndex()
	{
		for (int i = 0; i < m_soldierLoop.Count; i++)
		{
			if (m_soldierLoop[i] == m_soldier)
			{
				return i;
			}
		}
		// Falls back to 0 when the current soldier is not in the loop.
		return 0;
	}
	
}
