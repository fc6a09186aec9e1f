using System;
using System.Net.NetworkInformation;
using UnityEngine;

/// <summary>
/// What kind of device the game runs on and what identifies it. Pad or phone comes from the
/// model name where it tells (iPad, iPhone, iPod) and otherwise from the shape of the screen:
/// 4:3-like screens get the pad framing and wider ones the phone framing; a screen of unknown
/// size is neither.
/// </summary>
public static class Device
{
	/// <summary>
	/// Screens whose long side is less than this many times the short side count as pads
	/// (4:3 is 1.33, 3:2 is 1.5, 16:9 is 1.78).
	/// </summary>
	private const float PAD_MAX_ASPECT = 1.42f;

	/// <summary>
	/// Devices with less memory than this free assets more eagerly.
	/// </summary>
	private const long LOW_MEMORY_BYTES = 512L * 1024L * 1024L;

	private enum eFormFactor
	{
		UNKNOWN,
		PAD,
		PHONE,
	}

	public static bool IsPad()
	{
		return GetFormFactor() == eFormFactor.PAD;
	}

	public static bool IsPhone()
	{
		return GetFormFactor() == eFormFactor.PHONE;
	}

	/// <summary>
	/// An Android device with pad proportions.
	/// </summary>
	public static bool IsAndroidTablet()
	{
		return Application.platform == RuntimePlatform.Android && IsPad();
	}

	private static eFormFactor GetFormFactor()
	{
		string model = SystemInfo.deviceModel ?? string.Empty;
		if (model.StartsWith("iPad", StringComparison.OrdinalIgnoreCase))
		{
			return eFormFactor.PAD;
		}
		if (model.StartsWith("iPhone", StringComparison.OrdinalIgnoreCase) || model.StartsWith("iPod", StringComparison.OrdinalIgnoreCase))
		{
			return eFormFactor.PHONE;
		}

		int longSide = Mathf.Max(Screen.width, Screen.height);
		int shortSide = Mathf.Min(Screen.width, Screen.height);
		if (shortSide <= 0)
		{
			return eFormFactor.UNKNOWN;
		}
		return ((float)longSide / shortSide < PAD_MAX_ASPECT) ? eFormFactor.PAD : eFormFactor.PHONE;
	}

	/// <summary>
	/// True when the machine has less than 512 MB of memory for the game.
	/// </summary>
	public static bool HasLowMemory()
	{
		long available = GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
		return available > 0 && available < LOW_MEMORY_BYTES;
	}

	/// <summary>
	/// Called before each scene load so the GPU driver can drop the shaders of the old scene.
	/// Only the Android GL drivers this was written for keep such a cache; no other platform has
	/// one the game can clear, so elsewhere there is nothing to do.
	/// </summary>
	public static void ClearShaderCache()
	{
	}

	/// <summary>
	/// The operating system version as major.minor, e.g. "4.0".
	/// </summary>
	public static string GetAndroidSDKVersion()
	{
		Version version = Environment.OSVersion.Version;
		return version.Major + "." + version.Minor;
	}

	public static string GetDeviceID()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	/// <summary>
	/// The hardware address of the first working network interface other than loopback, as
	/// upper-case hex pairs joined by colons ("00:1A:2B:3C:4D:5E"); empty if there is none.
	/// </summary>
	public static string GetMacAddressNice()
	{
		try
		{
			foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback || nic.OperationalStatus != OperationalStatus.Up)
				{
					continue;
				}
				byte[] address = nic.GetPhysicalAddress().GetAddressBytes();
				if (address.Length == 0)
				{
					continue;
				}
				return BitConverter.ToString(address).Replace('-', ':');
			}
		}
		catch (NetworkInformationException e)
		{
			Debug.LogWarning("Device: cannot read network interfaces: " + e.Message);
		}
		return string.Empty;
	}
}
