using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;

/// <summary>
/// A signal table keyed by the hash of the method name; slots are called by reflection on that
/// method name.
/// </summary>
public class SigslotController : MonoBehaviour
{
	private const int MAX_NUM_SIGNALS = 64;

	private static Dictionary<int, List<System.Object>> m_signalsToSlots = new Dictionary<int, List<System.Object>>(MAX_NUM_SIGNALS);

	/// <summary>
	/// Add a signal to the slots map
	/// </summary>
	public static void ResisterSignal(string functionName, int maxSlots)
	{
		// String hash codes can collide or change between runtimes, so two names with the same
		// hash would share one list.
		int functionHash = functionName.GetHashCode();
		List<System.Object> slotsArray = new List<System.Object>(maxSlots);

		if( m_signalsToSlots.ContainsKey(functionHash) == true )
		{
			Debug.LogWarning ("Signal already exits "+functionHash);
			return;
		}
		m_signalsToSlots.Add(functionHash, slotsArray);
	}


	/// <summary>
	/// Register to the signal
	/// </summary>
	public static void RegisterSlot(UnityEngine.Object toObject, string functionName)
	{
		int functionHash = functionName.GetHashCode();
		// Throws if the signal was never registered.
		List<System.Object> slotsArray = m_signalsToSlots[functionHash]; 
		slotsArray.Add(toObject);
	}

	/// <summary>
	/// Unregister to a signal
	/// </summary>
	public static void UnRegisterSlot(System.Object toObject, string functionName)
	{
		int functionHash = functionName.GetHashCode();
		List<System.Object> slotsArray = null; 
		
		if (m_signalsToSlots.TryGetValue(functionHash, out slotsArray) == true)
		{
			slotsArray.Remove(toObject);
		}
	}


	/// <summary>
	/// Call all the signals in my list with objects list
	/// </summary>
	public static void SendSignal(string functionName, params System.Object[] objects)
	{
		int functionHash = functionName.GetHashCode();
		List<System.Object> slotsArray = m_signalsToSlots[functionHash]; 
		// The list is walked backwards so that removing dead entries and handlers that unregister
		// during the call don't skip other slots.
		for(int i = slotsArray.Count-1; i >= 0; i--)
		{
			// Remove the entry if reference no longer exists
			if(slotsArray[i] == null || (slotsArray[i] is UnityEngine.Object && (UnityEngine.Object)slotsArray[i] == null))
			{
				slotsArray.RemoveAt(i);
			}
			else
			{
				Type objectType = slotsArray[i].GetType();
				MethodInfo callMethod = objectType.GetMethod(functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				// The receiver must declare an instance method with this name and matching
				// parameters; otherwise the invoke fails.
				callMethod.Invoke(slotsArray[i], objects);
			}
		}
	}
}
