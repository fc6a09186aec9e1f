using UnityEngine;

/// <summary>
/// The end of a gun barrel: shots start from its position. PlayAnimation shows the flash for a
/// moment, turned to a random roll so that flashes in a row differ.
/// </summary>
public class Muzzle : MonoBehaviour
{
	public float m_flashTime = 0.05f;

	Animation m_animation;
	float m_flashTimer = 0.0f;

	void Awake()
	{
		m_animation = gameObject.GetComponentInChildren<Animation>();
		GameObjectUtils.ToggleRendering(transform, false);
	}

	void OnDisable()
	{
		m_flashTimer = 0.0f;
		GameObjectUtils.ToggleRendering(transform, false);
	}

	public void PlayAnimation()
	{
		transform.localRotation = Quaternion.Euler(0.0f, 0.0f, Random.Range(0.0f, 360.0f));
		GameObjectUtils.ToggleRendering(transform, true);
		m_flashTimer = m_flashTime;

		if (m_animation != null)
		{
			m_animation.Stop();
			m_animation.Play();
		}
	}

	void Update()
	{
		if (m_flashTimer > 0.0f)
		{
			m_flashTimer -= Time.deltaTime;
			if (m_flashTimer <= 0.0f)
			{
				GameObjectUtils.ToggleRendering(transform, false);
			}
		}
	}
}
