/*
 * Applies per-device settings at startup. Awake lowers quality on small or listed devices, caps
 * the frame rate and turns off portrait autorotation. Outside the editor, Start waits for the
 * atlas and GL extension singletons, then selects each UI atlas configuration for the device's
 * texture compression. It can also spawn a persistent memory HUD. The static predicates test
 * SystemInfo strings and screen size.
 */
using UnityEngine;
using System.Collections;

public class DeviceTweaks : MonoBehaviour
{
	public bool m_enableMemoryHud = false;
	
	void Awake()
	{
		SetupQualityByDevice();
		
		Application.targetFrameRate = 30;
		
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
	}
	
	IEnumerator Start()
	{
		if( !Application.isEditor )
		{
			// Yields one frame at a time until both singletons exist. If either never appears,
			// this coroutine waits forever and the memory HUD below is never created.
			while( AtlasSwitcher.Instance() == null || GLExtManager.Instance() == null )
				yield return 0;
			
			// The compression name is appended to each atlas prefix, so every configuration name
			// ends with the same suffix.
			string textureSet = GLExtManager.Instance().GetTextureCompression().ToString();
			
			AtlasSwitcher.Instance().SetConfiguration("FrontEnd15_"+textureSet);
			AtlasSwitcher.Instance().SetConfiguration("HUD15_"+textureSet);
			AtlasSwitcher.Instance().SetConfiguration("InApp_"+textureSet);
			AtlasSwitcher.Instance().SetConfiguration("Results_"+textureSet);
			AtlasSwitcher.Instance().SetConfiguration("Weapons_"+textureSet);
		}
		
		if( m_enableMemoryHud )
		{
			GameObject debugHudMem = new GameObject("DebugHudMem");
			debugHudMem.AddComponent<DebugHudMemory>();
			// Keeps the HUD object alive across scene loads.
			DontDestroyOnLoad(debugHudMem);
		}
	}
	
	public void SetupQualityByDevice()
	{
		Debug.Log("Tweaking quality settings for: " + SystemInfo.deviceModel, gameObject);
		
		// Anisotropic filtering is only ever disabled here; on other devices the project's quality
		// setting is left as it is.
		bool smallDevice = IsSmallDevice() || IsXoomModel() || IsXperiaPlayModel();
		
		if( smallDevice )
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
	}
	
	public static bool IsTegra3()
	{
		string deviceName = SystemInfo.graphicsDeviceName;
		string deviceVendor = SystemInfo.graphicsDeviceVendor;
		
		// Requires at least four cores plus both "NVIDIA" in the vendor and "TEGRA 3" in the
		// device name. ToUpper makes these two matches case-insensitive.
		return ( SystemInfo.processorCount >= 4
			&&  deviceVendor.ToUpper().IndexOf("NVIDIA") != -1
			&&  deviceName.ToUpper().IndexOf("TEGRA 3") != -1 );
	}	
	
	public static bool IsXperiaPlayModel()
	{
		// Contains is case-sensitive here: it matches "Sony Ericsson" together with "R800", or
		// "Z1i" on its own.
		return ( ( SystemInfo.deviceModel.Contains("Sony Ericsson") && SystemInfo.deviceModel.Contains("R800") ) ||
			SystemInfo.deviceModel.Contains("Z1i") );
	}
	
	public static bool IsXoomModel()
	{
		return ( SystemInfo.deviceModel.Contains("Motorola") && SystemInfo.deviceModel.Contains("MZ604") );
	}
	
	public static bool IsSamsungS3Model()
	{
		return ( SystemInfo.deviceModel.Contains("samsung") && SystemInfo.deviceModel.Contains("GT-I9300") );
	}	
	
	public static bool IsSamsungGalaxyNexus()
	{
		return ( SystemInfo.deviceModel.Contains("samsung") && SystemInfo.deviceModel.Contains("Galaxy Nexus") );
	}	
	
	public static bool IsSamsungNexusS()
	{
		return ( SystemInfo.deviceModel.Contains("samsung") && SystemInfo.deviceModel.Contains("Nexus S") );
	}
	
	public static bool IsMotoDroidBionic()
	{
		// The vendor text is matched case-sensitively, so this looks for lowercase "motorola",
		// whereas IsXoomModel looks for "Motorola".
		return ( SystemInfo.deviceModel.Contains("motorola") && SystemInfo.deviceModel.Contains("DROID BIONIC") );
	}
	
	public static bool IsSmallDevice()
	{
		// Tests the longer screen side. For example, 960x640 counts as small, while 1024x768 does
		// not.
		return Mathf.Max( Screen.width, Screen.height ) < 1024;
	}

	public static bool IsOldIPhone()
	{
		// Returns false on every device.
		return false;
	}
	
	public static bool IsFastIPad()
	{
		// Returns false on every device.
		return false;

	}
}
