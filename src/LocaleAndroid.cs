/*
 * Static helpers that read locale, language and currency from the Android device through JNI, and
 * return fixed United States and English values on other platforms. The Java default Locale and
 * its Currency are fetched once and cached in static fields, so later changes to the device locale
 * are not seen. GetLocality asks the native bridge for a place name at a position and falls back
 * to the display country when it gets none.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class LocaleAndroid : MonoBehaviour 
{
    [DllImport("javabridge")]
    private static extern string getLocality(double latitude, double longitude);

	private static AndroidJavaObject m_locale = null;
	private static AndroidJavaObject m_currency;
	
	public static string GetLocality(float latitude, float longitude)
	{
		if(JNIUtils.RunningOnAndroid())
		{
            string cur_locale = getLocality(latitude, longitude);
            if (string.IsNullOrEmpty(cur_locale))
            {
                Debug.Log("Couldn't find locality - using device setting's country");
                return GetNiceCountry();
            }
            return cur_locale;
		}

		return GetNiceCountry();
	}
	
	public static string GetCountry()
	{
		if(JNIUtils.RunningOnAndroid())
		{
            return GetLocaleObj().Call<string>("getCountry");	
		}
		
		return "US";
	}
	
	public static string GetNiceCountry()
	{
		if(JNIUtils.RunningOnAndroid())
		{
            return GetLocaleObj().Call<string>("getDisplayCountry");
		}
		
		return "United States";
	}	
	
	public static string GetLanguage()
	{
		if(JNIUtils.RunningOnAndroid())
		{
            return GetLocaleObj().Call<string>("getLanguage");
		}
		
		return "en";
	}
	
	public static string GetLanguageName()
	{
		// Only Chinese, Japanese and Korean are named, and only when localised strings are
		// enabled. Any other language, or the setting turned off, gives English.
		if(BuildSettings.UseLocalisedStrings())
		{
			string lang = GetLanguage();
			if(lang == "zh")
			{
				return "Chinese";
			}			
			else if(lang == "ja")
			{
				return "Japanese";
			}
			else if(lang == "ko")
			{
				return "Korean";
			}
		}

		return "English";
	}
	
	public static string GetCurrency()
	{
		if(JNIUtils.RunningOnAndroid())
		{
            return GetCurrencyObj().Call<string>("getCurrencyCode");
		}
		
		return "USD";
	}	
	
	public static string GetCurrencySymbol()
	{
		if(JNIUtils.RunningOnAndroid())
		{
            return GetCurrencyObj().Call<string>("getSymbol");
		}
		
		return "$";
	}		
	
	private static AndroidJavaObject GetLocaleObj()
	{		
        if(m_locale == null)
		{
		    using (AndroidJavaClass locale = new AndroidJavaClass("java.util.Locale"))
		    {
		        // getDefault is read once. The using block releases only the class reference, and
		        // the returned Locale object stays cached.
		        m_locale = locale.CallStatic<AndroidJavaObject>("getDefault");               
		    }
		}

		return m_locale;		
	}
	
	private static AndroidJavaObject GetCurrencyObj()
	{		
        if(m_currency == null)
		{
		    using (AndroidJavaClass currData = new AndroidJavaClass("java.util.Currency"))
		    {
		        // Built from the cached locale, so currency and locale both stay tied to the
		        // locale seen on first use.
		        m_currency = currData.CallStatic<AndroidJavaObject>("getInstance", GetLocaleObj());                
		    }
		}

		return m_currency;		
	}
}
