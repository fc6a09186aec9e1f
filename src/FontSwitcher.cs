/*
 * Points the NGUI fonts at per-language font prefabs loaded from Resources, so UI text changes
 * atlas when the language changes. Start registers the singleton, waits for FlowController and
 * then applies the current language. OnLocalize applies each new language, and OnDestroy points
 * the fonts back at the English prefabs.
 */
using UnityEngine;
using System.Collections;

public class FontSwitcher : MonoBehaviour 
{
	public UIFont m_frontendFont;
	public UIFont m_heroFont;
	public UIFont m_feHeroFont;
	public UIFont m_inAppHeroFont;
	
	private static FontSwitcher g_instance = null;
	
	/// <summary>
	/// Runs as a coroutine that yields one frame at a time until FlowController.Instance() is
	/// non-null, so the first switch happens only after that object exists.
	/// </summary>
	private IEnumerator Start()
	{
		g_instance = this;
		while (FlowController.Instance() == null)
		{
			yield return 0;
		}
		SetLanguage(Localization.instance.currentLanguage);
	}
	
	private void OnDestroy()
	{
		// Reset all the font atlases to english
		SetLanguage("English");
		g_instance = null;
	}
	
	private void OnLocalize(Localization loc)
	{
		SetLanguage(loc.currentLanguage);
	}
	
	/// <summary>
	/// Loads Fonts/&lt;language&gt;/FE_Font and Fonts/&lt;language&gt;/HeroFont. If a prefab is
	/// missing, the fonts that depend on it keep their current replacement. All three hero fonts
	/// take the same UIFont from the HeroFont prefab.
	/// </summary>
	private void SetLanguage(string language)
	{
		if (m_frontendFont != null)
		{
			GameObject frontEndFabFont = Resources.Load("Fonts/" + language + "/FE_Font", typeof(GameObject)) as GameObject;
			if (frontEndFabFont)
			{
				m_frontendFont.replacement = frontEndFabFont.GetComponent<UIFont>();
			}
		}
		
		GameObject heroFabFont = Resources.Load("Fonts/" + language + "/HeroFont", typeof(GameObject)) as GameObject;
		if (heroFabFont)
		{
			if (m_heroFont)
			{
				m_heroFont.replacement = heroFabFont.GetComponent<UIFont>();
			}
			if (m_feHeroFont)
			{
				m_feHeroFont.replacement = heroFabFont.GetComponent<UIFont>();
			}
			if (m_inAppHeroFont)
			{
				m_inAppHeroFont.replacement = heroFabFont.GetComponent<UIFont>();
			}
		}
	}
	
	public static FontSwitcher Instance()
	{
		return g_instance;
	}
}
