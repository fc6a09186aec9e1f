using UnityEngine;

/// <summary>
/// The screen that covers scene changes. Show fades it in over a number of frames and then calls
/// back, so the caller swaps scenes out of sight; Hide fades it out again and IsFinishedFading
/// tells when that is done. Fades count frames, not game time, so they finish while the game is
/// paused. Its renderers fade through their material colour; its children are switched off while
/// hidden. Kept across scene loads.
/// </summary>
public class LoadingScreen15 : MonoBehaviour
{
	public delegate void ReadyCallback();

	private enum eState
	{
		HIDDEN,
		FADING_IN,
		SHOWN,
		FADING_OUT,
	}

	/// <summary>
	/// Frames a full fade in or out takes.
	/// </summary>
	public int m_fadeFrames = 15;

	private static LoadingScreen15 g_instance = null;

	private eState m_state = eState.HIDDEN;
	private float m_alpha = 0.0f;
	private ReadyCallback m_readyCallback;
	private Renderer[] m_renderers;

	public static LoadingScreen15 Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
		DontDestroyOnLoad(gameObject);
		m_renderers = gameObject.GetComponentsInChildren<Renderer>(true);
		ApplyAlpha();
		GameObjectUtils.EnableChildren(transform, false, true);
	}

	void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	/// <summary>
	/// Fades the screen in and calls callback once it covers everything (on a later frame, also
	/// when it is up already). A second Show before then replaces the callback.
	/// </summary>
	public void Show(ReadyCallback callback)
	{
		m_readyCallback = callback;
		GameObjectUtils.EnableChildren(transform, true, true);
		m_state = eState.FADING_IN;
	}

	/// <summary>
	/// Fades the screen out; a pending Show callback is dropped.
	/// </summary>
	public void Hide()
	{
		m_readyCallback = null;
		if (m_state != eState.HIDDEN)
		{
			m_state = eState.FADING_OUT;
		}
	}

	/// <summary>
	/// True once the screen is fully up or fully gone.
	/// </summary>
	public bool IsFinishedFading()
	{
		return m_state == eState.HIDDEN || m_state == eState.SHOWN;
	}

	void Update()
	{
		float step = 1.0f / Mathf.Max(1, m_fadeFrames);

		if (m_state == eState.FADING_IN)
		{
			m_alpha = Mathf.Min(1.0f, m_alpha + step);
			ApplyAlpha();
			if (m_alpha >= 1.0f)
			{
				m_state = eState.SHOWN;
				ReadyCallback callback = m_readyCallback;
				m_readyCallback = null;
				if (callback != null)
				{
					callback();
				}
			}
		}
		else if (m_state == eState.FADING_OUT)
		{
			m_alpha = Mathf.Max(0.0f, m_alpha - step);
			ApplyAlpha();
			if (m_alpha <= 0.0f)
			{
				m_state = eState.HIDDEN;
				GameObjectUtils.EnableChildren(transform, false, true);
			}
		}
	}

	private void ApplyAlpha()
	{
		foreach (Renderer r in m_renderers)
		{
			if (r != null && r.material.HasProperty("_Color"))
			{
				Color colour = r.material.GetColor("_Color");
				colour.a = m_alpha;
				r.material.SetColor("_Color", colour);
			}
		}
	}
}
