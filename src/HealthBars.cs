/*
 * Holds the registered health bars and draws them all from one GUI render callback. Awake
 * publishes the instance. OnEnable waits until GUIManager exists and then registers RenderBars,
 * and OnDisable unregisters it. RenderBars sets the line material and switches GL to a pixel
 * matrix over the current camera's viewport. It then asks each registered bar to draw itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HealthBars : MonoBehaviour {
	public Material m_lineMaterial;
	public Vector2 m_offset = Vector2.zero;
	/// <summary>
	/// Used by DrawHealthBar.Render: m_offset is in pixels and m_size is a fraction of the screen.
	/// </summary>
	public Vector2 m_size = Vector2.one;

	List<DrawHealthBar> m_healthList = new List<DrawHealthBar>(128);

    void Awake()
    {
		g_instance = this;
    }
	/// <summary>
	/// Set in Awake, so the last instance to wake replaces any earlier one.
	/// </summary>
	static HealthBars g_instance = null;
	public static HealthBars Instance()
	{
		return g_instance ;
	}

	public void AddHealthBar(DrawHealthBar healthBar)
	{
		m_healthList.Add(healthBar);
	}

	public void RemoveHealthBar(DrawHealthBar healthBar)
	{
		m_healthList.Remove(healthBar);
	}

	void OnEnable()
	{
		StartCoroutine(AddToGUIManager());
	}
	IEnumerator AddToGUIManager()
	{
		while(GUIManager.Instance() == null) yield return 0;
		GUIManager.Instance().RegisterGUIRenderer(new OnGUIRenderCallback(RenderBars));
	}
	void OnDisable()
	{
		GUIManager.Instance().UnRegisterGUIRenderer(new OnGUIRenderCallback(RenderBars));
	}

	static Rect g_screenRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
	void RenderBars()
	{
		m_lineMaterial.SetPass(0);

		// The normalised camera rect is scaled to pixels. For example, a full rect on a 1920x1080
		// screen gives a 1920x1080 viewport at 0,0.
		g_screenRect = Camera.current.rect;
		g_screenRect.width *= Screen.width;
		g_screenRect.x *= Screen.width;
		g_screenRect.height *= Screen.height;
		g_screenRect.y *= Screen.height;


		GL.PushMatrix ();
		GL.LoadPixelMatrix ();
		GL.Viewport(g_screenRect);

		foreach(DrawHealthBar healthBar in m_healthList)
		{
			healthBar.Render(m_offset, m_size);
		}

		GL.PopMatrix ();
	}
}
