/*
 * Reports its own death to the ZomPodController when it receives OnKilled.
 */
using UnityEngine;

public class ZomPod : MonoBehaviour
{
	void OnKilled(bool causedByPlayer)
	{
		ZomPodController.Instance().ZomPodKilled(this);
	}
}
