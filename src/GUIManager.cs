/*
 * Holds a list of render callbacks and, after its camera renders, invokes them in registration
 * order. They run with a pixel-space matrix and a viewport that matches that camera's screen
 * rectangle. Instance returns the most recently awakened GUIManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIManager : MonoBehaviour
{
	private static GUIManager g_instance = null;
	
	private List<OnGUIRenderCallback> m_guiRenderers = new List<OnGUIRenderCallback>( 64 );
	
	private static Rect g_screenRect = new Rect( 0.0f, 0.0f, 1.0f, 1.0f );
	
	public static GUIManager Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}
		
	public void RegisterGUIRenderer( OnGUIRenderCallback callback )
	{
		m_guiRenderers.Add(callback);
	}

	public void UnRegisterGUIRenderer( OnGUIRenderCallback callback )
	{
		m_guiRenderers.Remove(callback);
	}

	void OnPostRender()
	{
		g_screenRect = Camera.current.rect;
		// Converts the camera's normalized rect to pixels: (0, 0, 0.5, 1) on a 1920x1080 screen
		// becomes 960x1080 at the origin.
		g_screenRect.width *= Screen.width;
		g_screenRect.x *= Screen.width;
		g_screenRect.height *= Screen.height;
		g_screenRect.y *= Screen.height;
		
		GL.PushMatrix();
		GL.LoadPixelMatrix();
		
		GL.Viewport( g_screenRect );
		
		foreach( OnGUIRenderCallback callback in m_guiRenderers )
		{			
			callback.Invoke();
		}
		
		
		GL.PopMatrix();
		
	}
}
