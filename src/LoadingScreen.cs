/*
 * Only reports an error on Awake that marks this component as deprecated.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
	void Awake()
	{
		Debug.LogError("SAM: deprecated");
	}
}
