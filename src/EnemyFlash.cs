/*
 * A flash effect: Play swaps the renderer to a copy of its material using m_flashShader and
 * m_flashColor. Update then drives _LerpDelta along a sine pulse until the timer runs out and the
 * original material is restored.
 */
using UnityEngine;

public class EnemyFlash : MonoBehaviour 
{
	public Shader		m_flashShader;

	Material			m_originalMaterial;
	Material 			m_flashMaterial;

	public float 		m_flashSpeed = 2.0f;
	public Color 		m_flashColor = Color.red;

	float 			m_flashTimer = -1;

	void Awake()
	{
		m_originalMaterial = renderer.sharedMaterial;
		m_flashMaterial = new Material(m_originalMaterial);

		m_flashMaterial.shader = m_flashShader;
		m_flashMaterial.SetColor("_Color", m_flashColor);
	}

	void Update()
	{
		if(m_flashTimer > 0)
		{
			// The timer runs from 1 to 0, so t goes from 0 to π and the sine rises from 0 to 1 and
			// back. At the default speed of 2 a flash lasts 0.5 s.
			float t = (1.0f - m_flashTimer) * Mathf.PI;			
			m_flashMaterial.SetFloat("_LerpDelta", Mathf.Sin(t));

			m_flashTimer -= Time.deltaTime * m_flashSpeed;
			if(m_flashTimer < 0)
			{
				renderer.material = m_originalMaterial;
			}
		}
	}

	public void Play()
	{
		m_flashTimer = 1.0f;
		renderer.material = m_flashMaterial;
	}
}
