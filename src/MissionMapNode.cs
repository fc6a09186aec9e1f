using UnityEngine;

/// <summary>
/// A mission blip on the old mission map: one location of a map level, with a child blip for each
/// kind of mission (Rescue, Escort, Repair, Exterminate, Reinforcement). MissionMap sets the level
/// and locale; MissionMapNodeController shows the blip of the mission offered there.
/// </summary>
public class MissionMapNode : MonoBehaviour
{
	/// <summary>
	/// The zero-based map level the node belongs to.
	/// </summary>
	public int m_xpLevel;
	public eLocaleOld m_locale = eLocaleOld.NUM_LOCALS;
}
