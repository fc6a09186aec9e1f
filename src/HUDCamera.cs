/*
 * Singleton that exposes this object's Camera, cached in Awake. The compass widget uses it to
 * place its marker in world space.
 */
using UnityEngine;

public class HUDCamera : MonoBehaviour 
{
	static private HUDCamera g_instance = null;
	
	private Camera m_camera;

	static public HUDCamera Instance()
	{
		return g_instance;
	}
	
	// Use this for initialization
	void Awake ()
	{
		g_instance = this;
		m_camera = camera;
	}
	
	public Camera GetCamera()
	{
		return m_camera;
	}
}
