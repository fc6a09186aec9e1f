/*
 * Logs its object's enable, disable and destroy events, with the frame number, and links each log
 * entry to this component.
 */
using UnityEngine;

public class LogEnableDisable : MonoBehaviour
{
	void OnEnable()
	{
		Debug.Log( "OnEnable " + name + " (" + Time.frameCount + ")", this );
	}
	void OnDisable()
	{
		Debug.Log( "OnDisable " + name + " (" + Time.frameCount + ")", this );
	}
	void OnDestroy()
	{
		Debug.Log( "OnDestroy " + name + " (" + Time.frameCount + ")", this );
	}
}
