using UnityEngine;
using System.Collections;

/// <summary>
/// The end credits of the boss level. They roll once when the local player walks into this
/// object's trigger (the office behind the door that opens when the boss is dead): m_credits is
/// shown and scrolled up from m_startHeight to m_endHeight over m_rollTime seconds, then hidden.
/// </summary>
public class CreditsManager : MonoBehaviour
{
	public GameObject m_credits;
	public float m_startHeight = -400.0f;
	public float m_endHeight = 400.0f;
	public float m_rollTime = 20.0f;

	private bool m_isRolling = false;
	private bool m_isFinished = false;

	void Awake()
	{
		if( m_credits != null )
		{
			GameObjectUtils.SetActiveRecursively( m_credits, false );
		}
	}

	void OnTriggerEnter( Collider other )
	{
		if( !m_isRolling && !m_isFinished && other.GetComponent<LocalPlayer>() != null )
		{
			StartCoroutine( RollCredits() );
		}
	}

	private IEnumerator RollCredits()
	{
		m_isRolling = true;

		if( m_credits != null )
		{
			GameObjectUtils.SetActiveRecursively( m_credits, true );

			float t = 0.0f;
			while( t < 1.0f )
			{
				t = Mathf.MoveTowards( t, 1.0f, Time.deltaTime / m_rollTime );

				Vector3 position = m_credits.transform.localPosition;
				position.y = Mathf.Lerp( m_startHeight, m_endHeight, t );
				m_credits.transform.localPosition = position;

				yield return 0;
			}

			GameObjectUtils.SetActiveRecursively( m_credits, false );
		}

		m_isRolling = false;
		m_isFinished = true;
	}

	public bool IsFinished()
	{
		return m_isFinished;
	}
}
