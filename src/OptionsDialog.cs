/*
 * Builds one button per option from a hidden template, stacked under the message, and routes each
 * click to a numbered handler that hides the dialog and returns that option's text to the
 * callback. Hiding runs OnDisable, which destroys the cloned buttons, so each Init starts from an
 * empty set.
 */
using UnityEngine;
using System.Collections.Generic;

/// The options dialog controller
class OptionsDialog : MonoBehaviour 
{
	/// the five option buttons
	GameObject[] m_buttons = new GameObject[5];
	
	GameObject m_optionButtonPrefab;
	
	OptionsCallback m_callback;
	
	List<string> m_options;
	
	public float m_spacing = 35;
	
	void Awake()
	{
		m_optionButtonPrefab = GameObjectUtils.FindChildTransform(transform,"OptionButtonPrefab").gameObject;
		GameObjectUtils.SetActiveRecursively(m_optionButtonPrefab, false);		
	}
	
	void OnDisable()
	{
		for( int i=0; i<m_buttons.Length; i++)
		{	
			if( m_buttons[i] != null)
			{
				Destroy(m_buttons[i]);
				m_buttons[i] = null;
			}
		}
	}
	
	/// set up buttons with options and callback
	public void Init( string message, List<string> options, OptionsCallback callback)
	{		
		m_callback = callback;

		m_options = options;
		
		UILabel messageLabel = GameObjectUtils.GetChildComponent<UILabel>(transform,"MessageLabel");

		messageLabel.text = message;
		
		// Centres the label and buttons on y = 0: with 3 options and spacing 35, height is 4 and
		// start is 70, so the label sits at 70 and the buttons at 35, 0 and -35.
		float height = options.Count+1;
		float start = height*0.5f*m_spacing;
		
		Vector3 pos = messageLabel.transform.localPosition;
		pos.y = start;
		messageLabel.transform.localPosition = pos;	
		
		start -= m_spacing;
		
		// options may hold at most five entries, the size of m_buttons and the number of click
		// handlers.
		for( int i=0; i<options.Count; i++)
		{	
			m_buttons[i] = Instantiate(m_optionButtonPrefab) as GameObject;
			// Setting parent keeps the world transform, so local scale and rotation are reset
			// afterwards.
			m_buttons[i].transform.parent = m_optionButtonPrefab.transform.parent;
			m_buttons[i].transform.localScale = Vector3.one;
			m_buttons[i].transform.localRotation = Quaternion.identity;

			GameObjectUtils.SetActiveRecursively(m_buttons[i], true);
		
			UIButtonMessage buttonMessage = m_buttons[i].GetComponent<UIButtonMessage>();
		
			// UIButtonMessage calls the method with this name, so the button at index i reaches
			// the matching handler, OnOptionClicked0 to OnOptionClicked4.
			buttonMessage.functionName = "OnOptionClicked"+i;
			
			UILabel labelMesage = m_buttons[i].GetComponentInChildren<UILabel>();
			labelMesage.text =  options[i];
						
			m_buttons[i].transform.localPosition = Vector3.up * start;
			
			start -= m_spacing;
		}
		
		// Showing the dialog through SetActiveRecursively turns the template on as well, so it is
		// switched off again here.
		GameObjectUtils.SetActiveRecursively(m_optionButtonPrefab, false);
	}
	
	void OnOptionClicked0()
	{
		GameObjectUtils.SetActiveRecursively(this.gameObject, false);	
		m_callback(m_options[0]);
	}
	void OnOptionClicked1()
	{
		GameObjectUtils.SetActiveRecursively(this.gameObject, false);
		m_callback(m_options[1]);
	}
	void OnOptionClicked2()
	{
		GameObjectUtils.SetActiveRecursively(this.gameObject, false);
		m_callback(m_options[2]);
	}
	void OnOptionClicked3()
	{
		GameObjectUtils.SetActiveRecursively(this.gameObject, false);
		m_callback(m_options[3]);
	}	
	void OnOptionClicked4()
	{
		GameObjectUtils.SetActiveRecursively(this.gameObject, false);
		m_callback(m_options[4]);
	}			
}
