/*
 * Holds one link between two locations and its link data record. UpdateLink copies both spread
 * values from the record, latches doomsday protection and queues this link as dirty on
 * GlobeInfectionLineRenderer. The link is removed from that renderer when destroyed. Init must run
 * before UpdateLink, which reads m_data.
 */
using UnityEngine;
using System.Collections;

public class GlobeLocationLink : MonoBehaviour 
{
	public GlobeLocation m_locationA = null;
	public GlobeLocation m_locationB = null;

	/// <summary>
	/// Once set true by UpdateLink, this flag is never reset here.
	/// </summary>
	public bool m_isDoomsdayProtected;

	public Vector3[] m_linePoints = null;
	
	public static Material g_protectedMaterial = null;			//static debug value

	private LineRenderer m_lineRenderer;
	private GlobeLocationLinkData m_data = null;

	public float m_infectionLevelA;
	public float m_infectionLevelB;

	void Awake()
	{
		// The child LineRenderer is switched off and its object deactivated; nothing in this class
		// turns it back on.
		m_lineRenderer = gameObject.GetComponentInChildren<LineRenderer>();
		m_lineRenderer.enabled = false;
		m_lineRenderer.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		GlobeInfectionLineRenderer.Instance().RemoveLine( this );
	}
	
	public void Init(GlobeLocationLinkData data)
	{
		m_data = data;
	}

	public void SetID(int id)
	{
	}

	public GlobeLocationLinkData GetLinkData()
	{
		return(m_data);
	}

	private void SetAToB( float t )
	{
	}

	private void SetBToA( float t )
	{
	}

	public void UpdateLinkState()
	{
	}

	public void OnDoomsdayProtected()
	{
		UpdateLinkState();
	}

	public void UpdateLink()
	{
		// Copies the current spread from each end so they can be read off this component.
		m_infectionLevelA = m_data.GetSpreadFromA();
		m_infectionLevelB = m_data.GetSpreadFromB();
		
		if(m_isDoomsdayProtected == false && m_data.IsDoomsdayProtected())
		{
			m_isDoomsdayProtected = true;
		}
		
		// The null check lets UpdateLink run even when no GlobeInfectionLineRenderer instance
		// exists yet.
		if (GlobeInfectionLineRenderer.Instance() != null)
		{
			GlobeInfectionLineRenderer.Instance().AddDirtyLine( this );	
		}
	}

	private IEnumerator FullyInfected()
	{
		float pass = 0;
		while(pass < 1.0f)
		{
			pass += Time.deltaTime;
			yield return 0;
		}	
	}
}
