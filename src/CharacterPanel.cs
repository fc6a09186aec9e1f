/*
 * Logs a deprecation error, tagged with this object, when it wakes.
 */
using UnityEngine;
using System.Xml.Serialization;

public class CharacterPanel : MonoBehaviour
{
	private void Awake()
	{
		Debug.LogError("SAM: deprecated", gameObject);
	}
}
