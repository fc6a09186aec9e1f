/*
 * Base for components that each adjust a LevelSpec through UpdateLevelSpec.
 */
using UnityEngine;
abstract class LevelSpecMod : MonoBehaviour
{
	public abstract void UpdateLevelSpec(LevelSpec spec);
}
