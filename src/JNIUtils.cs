/*
 * Reports whether the app runs on Android with the Java class android.os.Build reachable, and
 * caches that class after the first check.
 */
using System;
using UnityEngine;

public class JNIUtils
{
	private static AndroidJavaClass m_detectAndroidJNI = null;
	public static bool RunningOnAndroid()
    {
		if (Application.platform == RuntimePlatform.Android) 
		{
			if(m_detectAndroidJNI == null)
			{
				m_detectAndroidJNI = new AndroidJavaClass("android.os.Build");
			}
			
			return m_detectAndroidJNI.GetRawClass() != IntPtr.Zero;
		}

		return false;
	}
}
