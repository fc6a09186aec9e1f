/*
 * Only reports an error on Awake that marks this component as deprecated.
 */
using UnityEngine;

public class ResearchTreeScreen : MonoBehaviour
{
	void Awake()
	{
		Debug.LogError("SAM: deprecated");
	}
}
