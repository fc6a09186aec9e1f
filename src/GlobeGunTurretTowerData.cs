using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A gun turret tower: it shoots the infection nodes travelling along the links it covers, a clip
/// of ammunition at a time, and is overrun (damaged) when one of those links becomes fully
/// infected. A damaged turret does not fire until a squad has repaired it.
/// </summary>
public class GlobeGunTurretTowerData : MonoBehaviour
{
	/// <summary>
	/// Infection taken off a node by one shot.
	/// </summary>
	public float m_damage = 0.05f;
	/// <summary>
	/// Seconds between shots.
	/// </summary>
	public float m_recoilTime = 0.5f;
	public int m_ammoClipSize = 20;
	/// <summary>
	/// Seconds to refill an empty clip.
	/// </summary>
	public float m_reloadTime = 60.0f;

	/// <summary>
	/// -1 until the turret first fires: a full clip.
	/// </summary>
	private int m_ammo = -1;
	private float m_recoilTimer = 0.0f;
	private float m_reloadTimer = 0.0f;
	private bool m_isDamaged = false;
	private bool m_isAttacking = false;
	private InfectionNodeData m_attackNode = null;

	public bool IsDamaged()
	{
		return m_isDamaged;
	}

	/// <summary>
	/// True while the turret has a node in its sights and ammunition to fire at it.
	/// </summary>
	public bool IsAttacking()
	{
		return m_isAttacking;
	}

	/// <summary>
	/// The node the turret aims at; null when there is none.
	/// </summary>
	public InfectionNodeData GetAttackNode()
	{
		return m_attackNode;
	}

	/// <summary>
	/// What is left in the clip, from 1 when full to 0 when empty.
	/// </summary>
	public float GetAmmoStateScale()
	{
		if( m_ammoClipSize <= 0 )
		{
			return 0.0f;
		}
		return ( m_ammo < 0 ) ? 1.0f : Mathf.Clamp01( (float)m_ammo / m_ammoClipSize );
	}

	public void Damage()
	{
		if( m_isDamaged )
		{
			return;
		}

		m_isDamaged = true;
		m_isAttacking = false;
		m_attackNode = null;
		SigslotController.SendSignal( "OnTowerDamaged", gameObject.GetComponent<GlobeTowerData>() );
	}

	public void Repair()
	{
		if( !m_isDamaged )
		{
			return;
		}

		m_isDamaged = false;
		m_ammo = m_ammoClipSize;
		m_reloadTimer = 0.0f;
		SigslotController.SendSignal( "OnTowerRepaired", gameObject.GetComponent<GlobeTowerData>() );
	}

	/// <summary>
	/// One fixed tick of the turret at its location.
	/// </summary>
	public void ApplyFixedTimeLapse( float dt, GlobeTowerLocationData towerLocation )
	{
		m_isAttacking = false;
		if( m_isDamaged || towerLocation == null )
		{
			m_attackNode = null;
			return;
		}

		List<GlobeLocationLinkData> links = towerLocation.GetTargetLinks();
		foreach( GlobeLocationLinkData link in links )
		{
			if( link.IsFullyInfected() )
			{
				Damage();
				return;
			}
		}

		if( m_reloadTimer > 0.0f )
		{
			m_reloadTimer -= dt;
			if( m_reloadTimer <= 0.0f )
			{
				m_reloadTimer = 0.0f;
				m_ammo = m_ammoClipSize;
			}
		}

		if( m_attackNode != null && !IsOnLinks( m_attackNode, links ) )
		{
			m_attackNode = null;
		}
		if( m_attackNode == null )
		{
			m_attackNode = FindTarget( links );
		}

		if( m_ammo < 0 )
		{
			m_ammo = m_ammoClipSize;
		}

		m_recoilTimer -= dt;
		if( m_attackNode != null && m_ammo > 0 )
		{
			m_isAttacking = true;
			if( m_recoilTimer <= 0.0f )
			{
				m_recoilTimer = m_recoilTime;
				m_ammo--;
				m_attackNode.Damage( m_damage );

				if( m_ammo == 0 )
				{
					m_reloadTimer = m_reloadTime;
				}
				if( !m_attackNode.IsActive() )
				{
					m_attackNode = null;
				}
			}
		}
	}

	/// <summary>
	/// Nodes are pooled, so a node may have died and come back on another link since it was picked.
	/// </summary>
	private static bool IsOnLinks( InfectionNodeData node, List<GlobeLocationLinkData> links )
	{
		if( !node.IsActive() )
		{
			return false;
		}

		foreach( GlobeLocationLinkData link in links )
		{
			if( link.Connects( node.GetStartLocationID(), node.GetTargetLocationID() ) )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The node furthest along one of the links, the nearest to doing harm.
	/// </summary>
	private static InfectionNodeData FindTarget( List<GlobeLocationLinkData> links )
	{
		InfectionNodeDataController nodes = InfectionNodeDataController.Instance();
		if( nodes == null || links.Count == 0 )
		{
			return null;
		}

		InfectionNodeData target = null;
		for( int i = 0; i < nodes.GetMaxNumNodes(); ++i )
		{
			InfectionNodeData node = nodes.GetNode( i );
			if( IsOnLinks( node, links ) && ( target == null || node.GetT() > target.GetT() ) )
			{
				target = node;
			}
		}
		return target;
	}

	private void OnSaveTowerState( SaveProfileUtil profile )
	{
		profile.SerialiseValue( "m_ammo", ref m_ammo );
		profile.SerialiseValue( "m_reloadTimer", ref m_reloadTimer );
		profile.SerialiseValue( "m_isDamaged", ref m_isDamaged );
	}

	private void OnLoadTowerState( LoadProfileUtil profile )
	{
		profile.SerialiseValue( "m_ammo", ref m_ammo );
		profile.SerialiseValue( "m_reloadTimer", ref m_reloadTimer );
		profile.SerialiseValue( "m_isDamaged", ref m_isDamaged );
	}
}
