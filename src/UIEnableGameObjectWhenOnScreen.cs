/*
 * Turns m_target on or off depending on whether this object's position, projected through the main
 * camera, lies on screen. The check allows a margin of half the widget's pixel size on each side.
 * Start measures that size through the UI camera for this layer and applies the check at once.
 * Later frames repeat it only when the object has moved.
 */
using UnityEngine;

public class UIEnableGameObjectWhenOnScreen : MonoBehaviour 
{ 
	public GameObject m_target;
	
	float m_halfPixelWidth;
	float m_halfPixelHeight;
	
	void Start()
	{
		// Bounds on screen
		int layer = this.gameObject.layer;
		UICamera cam = UICamera.FindCameraForLayer(layer);
		var cachedCamera = (cam != null) ? cam.cachedCamera : NGUITools.FindCameraForLayer(layer);

		var localBounds = NGUIMath.CalculateAbsoluteWidgetBounds(transform, false);
		var screenMin = cachedCamera.WorldToScreenPoint(localBounds.min);
		var screenMax = cachedCamera.WorldToScreenPoint(localBounds.max);
		
		m_halfPixelWidth = (screenMax.x - screenMin.x)/2f;
		m_halfPixelHeight = (screenMax.y - screenMin.y)/2f;
		
		Update();
	}
	
	Vector3 m_position = Vector3.zero;

	void Update () 
	{ 	
		if(m_target != null && transform.position != m_position)
		{
			m_position = transform.position;
			
			Vector3 screenPos = Camera.main.WorldToScreenPoint(m_position);
			
			bool isActive = true;
			
			if(screenPos.x < -m_halfPixelWidth || screenPos.x > Screen.width + m_halfPixelWidth)
			{
				isActive = false;
			}
			else if(screenPos.y < -m_halfPixelHeight || screenPos.y > Screen.height + m_halfPixelHeight)
			{
				isActive = false;
			}
			
			if(isActive != m_target.activeSelf)
			{
				m_target.SetActive(isActive);
			}
		}
	} 
}
