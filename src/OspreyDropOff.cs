using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The osprey that brings the squad in at the start of a mission. Objects given to it ride inside,
/// out of the world, until it has landed; then they step out beside it, the intro message shows and
/// the mission may start. A little later the osprey leaves.
/// </summary>
public class OspreyDropOff : MonoBehaviour
{
	public string m_landingAnimation = "Intro_Landing";
	/// <summary>
	/// Seconds the landing takes at least; the landing animation, when there is one, may take
	/// longer.
	/// </summary>
	public float m_landingTime = 4.0f;
	/// <summary>
	/// Seconds on the ground after the drop before the osprey leaves.
	/// </summary>
	public float m_departTime = 3.0f;
	/// <summary>
	/// Where the carried objects come out; this object's position when not set.
	/// </summary>
	public Transform m_dropPoint;
	public float m_dropSpacing = 1.5f;
	public float m_introMessageTime = 5.0f;

	List<GameObject> m_objectsToDropOff = new List<GameObject>(8);
	string m_introMessage = string.Empty;
	bool m_introNeedsConfirming = false;
	AnimationState m_landing;
	bool m_hasLanded = false;
	float m_timer;

	void Start()
	{
		m_timer = m_landingTime;
		foreach (Animation animation in GetOsprey().GetComponentsInChildren<Animation>())
		{
			if (animation[m_landingAnimation] != null)
			{
				m_landing = animation[m_landingAnimation];
				animation.Play(m_landingAnimation);
				break;
			}
		}
	}

	/// <summary>
	/// The message given when the squad is on the ground. One that needs confirming is given by
	/// the commander and holds play until it is closed; otherwise it shows on the message bar.
	/// </summary>
	public void SetIntroMessage(string message, bool needsConfirming)
	{
		m_introMessage = message;
		m_introNeedsConfirming = needsConfirming;
	}

	/// <summary>
	/// The object rides in the osprey: it leaves the world until the landing.
	/// </summary>
	public void AddObjectToDropOff(GameObject objectToDropOff)
	{
		m_objectsToDropOff.Add(objectToDropOff);
		if (m_hasLanded)
		{
			DropOff(objectToDropOff, m_objectsToDropOff.Count - 1);
		}
		else
		{
			objectToDropOff.SetActive(false);
		}
	}

	public bool HasLanded()
	{
		return m_hasLanded;
	}

	void Update()
	{
		m_timer -= Time.deltaTime;

		if (!m_hasLanded)
		{
			if (m_timer <= 0.0f && (m_landing == null || !m_landing.enabled))
			{
				Land();
			}
		}
		else if (m_timer <= 0.0f)
		{
			GetOsprey().gameObject.SetActive(false);
		}
	}

	void Land()
	{
		m_hasLanded = true;
		m_timer = m_departTime;

		for (int i = 0; i < m_objectsToDropOff.Count; ++i)
		{
			DropOff(m_objectsToDropOff[i], i);
		}

		if (!string.IsNullOrEmpty(m_introMessage))
		{
			if (m_introNeedsConfirming && HudHelpPopUp.Instance() != null)
			{
				HudHelpPopUp.Instance().ShowMessage(m_introMessage, true);
			}
			else if (MessageManager2d.Instance() != null)
			{
				MessageManager2d.Instance().AddPrimaryMessage(m_introMessage, m_introMessageTime);
			}
		}
	}

	/// <summary>
	/// The top of the osprey's hierarchy.
	/// </summary>
	Transform GetOsprey()
	{
		Transform top = transform;
		while (top.parent != null)
		{
			top = top.parent;
		}
		return top;
	}

	/// <summary>
	/// Objects come out in a row across the drop point.
	/// </summary>
	void DropOff(GameObject droppedObject, int index)
	{
		Transform dropPoint = (m_dropPoint != null) ? m_dropPoint : transform;
		Vector3 position = dropPoint.position + dropPoint.right * (m_dropSpacing * (index - (m_objectsToDropOff.Count - 1) * 0.5f));
		position.y = droppedObject.transform.position.y;
		droppedObject.transform.position = position;
		droppedObject.SetActive(true);
	}
}
