/*
 * Holds a public display label for a civilian result, which defaults to "Scientist".
 */
using UnityEngine;

class CivilianResultCharacterName : MonoBehaviour 
{
	public string m_label = "Scientist";
}
