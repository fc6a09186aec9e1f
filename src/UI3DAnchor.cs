using UnityEngine;

//remember to attach a UI3DRoot
public class UI3DAnchor : MonoBehaviour 
{
	//set 0 for center, -1 for left, 1 for right
	public float m_x = 0f; 
	
	//set 0 for center, -1 for bottom, 1 for top
	public float m_y = 0f; 
}
