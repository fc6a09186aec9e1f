/*
 * Keeps one language-specific logo, loaded from Resources as Logo/TitleLogo_ plus the language and
 * parented here with an identity local transform. Awake picks the startup language. Refresh
 * follows the profile or device language, but reloads only if the language differs or no logo
 * exists.
 */
using UnityEngine;

class TitleLogo : MonoBehaviour 
{
	private GameObject m_logo = null;

	private string m_language = string.Empty;
	private static TitleLogo g_instance = null;

	void Awake() 
	{
		g_instance = this;
		SetLanguage( GetStartupLanguage() );
	}

	void OnDestroy() 
	{
		g_instance = null;
	}

	public void Refresh() 
	{
		if( !BuildSettings.UseLocalisedStrings() )
		{
			return;
		}

		if( ProfileManager.Instance() != null )
		{
			SetLanguage(ProfileManager.Instance().GetLanguage());
		}
		else
		{
			SetLanguage(LocaleAndroid.GetLanguageName());
		}
	}

	private void SetLanguage(string language) 
	{
		if( m_language != language || m_logo == null )
		{
			m_language = language;

			if (m_logo != null)
			{
				Destroy(m_logo);
			}

			GameObject prefab = Resources.Load("Logo/TitleLogo_" + language, typeof(GameObject)) as GameObject;

			if (prefab != null)
			{
				m_logo = Instantiate(prefab) as GameObject;
				m_logo.transform.parent = transform;
				m_logo.transform.localPosition = Vector3.zero;
				m_logo.transform.localRotation = Quaternion.identity;
				m_logo.transform.localScale = Vector3.one;
			}
			else
			{
				// A language without a logo prefab falls back to the English logo.
				SetLanguage("English");
			}
		}
	}

	private string GetStartupLanguage()
	{
		if( !BuildSettings.UseLocalisedStrings() )
		{
			return "English";
		}

		// Without a saved profile in slot 0 the device language is used; otherwise the profile's.
		if( ProfileManager.Instance() == null || ( !ProfileManager.Instance().ProfileExists( 0 ) ) )
		{
			return LocaleAndroid.GetLanguageName();
		}
		else
		{
			return ProfileManager.Instance().GetLanguage();
		}
	}

	//-------------

	public static TitleLogo Instance() 
	{
		return g_instance;
	}
}
