/*
 * Wraps a child SoldierTrainingScreen as a popup. Show activates this object and initialises the
 * widget for one soldier, and back hides it again.
 */
using UnityEngine;

public class ResultsSoldierTrainingScreen : MonoBehaviour
{
	private SoldierTrainingScreen m_trainingWidget;
	
	private void Awake()
	{
		m_trainingWidget = gameObject.GetComponentInChildren<SoldierTrainingScreen>();
	}
	
	public void Show(SoldierData soldier)
	{
		GameObjectUtils.SetActiveRecursively(gameObject,true);
		m_trainingWidget.Init(soldier);
	}
	
	public bool IsShowing()
	{
		// Uses activeInHierarchy, so this is also false whenever a parent is inactive.
		return gameObject.activeInHierarchy;
	}
	
	public void OnBackClicked()
	{
		GameObjectUtils.SetActiveRecursively(gameObject, false);
	}
}
