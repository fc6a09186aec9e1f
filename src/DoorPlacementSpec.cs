/*
 * Holds only a grid span count, defaulting to 1, for other code to read.
 */
using UnityEngine;

public class DoorPlacementSpec : MonoBehaviour 
{
	public int m_gridSpan = 1;
}
