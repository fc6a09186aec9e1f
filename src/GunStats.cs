using UnityEngine;

/// <summary>
/// Sits beside the Equipment of a gun: the gun's values at each level of its EquipmentStat children
/// (Damage, Accuracy, Firerate, Range, Ammo, StartAmmo). A list left empty keeps the gun prefab's own
/// value. The soldier's gun skill (0..1) narrows the bullet spray by up to m_maxGunSkillSprayReduction.
/// </summary>
public class GunStats : MonoBehaviour
{
	public float[] m_damage = new float[0];

	/// <summary>
	/// Bullet spray range by Accuracy level; smaller is more accurate.
	/// </summary>
	public float[] m_bulletSprayRange = new float[0];

	/// <summary>
	/// Scale on the delays of the fire pattern by Firerate level; smaller fires faster.
	/// </summary>
	public float[] m_firePatternScale = new float[0];

	public float[] m_range = new float[0];
	public int[] m_clipSize = new int[0];
	public int[] m_startAmmo = new int[0];

	public float m_maxGunSkillSprayReduction = 0.5f;

	/// <summary>
	/// Sets the gun's spec from the equipment's stat levels and the gun skill, then has the gun take
	/// up its spec again.
	/// </summary>
	public void ApplyUpgrades(GameObject gun, Equipment equipment, float gunSkillFactor)
	{
		AutomaticGunSpec spec = gun.GetComponent<AutomaticGunSpec>();
		if (spec == null)
		{
			return;
		}

		if (m_damage.Length > 0)
		{
			spec.m_damage = GetValue(m_damage, GetStatLevel(equipment, "Damage"));
		}
		if (m_bulletSprayRange.Length > 0)
		{
			spec.m_bulletSprayRange = GetValue(m_bulletSprayRange, GetStatLevel(equipment, "Accuracy"));
		}
		spec.m_bulletSprayRange *= 1.0f - Mathf.Clamp01(gunSkillFactor) * m_maxGunSkillSprayReduction;

		if (m_firePatternScale.Length > 0)
		{
			float scale = GetValue(m_firePatternScale, GetStatLevel(equipment, "Firerate"));
			float[] firePattern = new float[spec.m_firePattern.Length];
			for (int i = 0; i < firePattern.Length; ++i)
			{
				firePattern[i] = spec.m_firePattern[i] * scale;
			}
			spec.m_firePattern = firePattern;
		}
		if (m_range.Length > 0)
		{
			spec.m_range = GetValue(m_range, GetStatLevel(equipment, "Range"));
		}
		if (m_clipSize.Length > 0)
		{
			spec.m_clipSize = GetValue(m_clipSize, GetStatLevel(equipment, "Ammo"));
		}
		if (m_startAmmo.Length > 0)
		{
			spec.m_startAmmo = GetValue(m_startAmmo, GetStatLevel(equipment, "StartAmmo"));
		}

		LocalAutomaticGun localGun = gun.GetComponent<LocalAutomaticGun>();
		if (localGun != null)
		{
			localGun.ApplySpec();
		}
	}

	private static int GetStatLevel(Equipment equipment, string statName)
	{
		EquipmentStat stat = GameObjectUtils.GetChildComponent<EquipmentStat>(equipment.transform, statName);
		return (stat != null) ? stat.GetLevel() : 0;
	}

	private static T GetValue<T>(T[] values, int level)
	{
		return values[Mathf.Clamp(level, 0, values.Length - 1)];
	}
}
