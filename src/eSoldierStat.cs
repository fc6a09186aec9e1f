/// <summary>
/// The stats a soldier trains; each SoldierStat under a SoldierData holds the level of one.
/// NONE is what SoldierData.GetUpgradingStat gives while no stat is in training.
/// </summary>
public enum eSoldierStat
{
	NONE = -1,
	STRENGTH = 0,
	ARMOR,
	SPEED,
	GUN_SKILL,
	MELEE
}
