/*
 * Steps a static effect: each time the timer passes 1, the child mesh turns 90 degrees about its
 * local y axis and gets the normal or blend material. With m_speed 20, this happens about 20 times
 * a second.
 */
using UnityEngine;

public class TvStatic : MonoBehaviour
{
    public float                m_speed = 20.0f;
    public Material             m_materialNormal;
    public Material             m_materialBlend;
    public bool                 m_blend = false;

    MeshRenderer                m_mesh;
    float                       m_timer = 0.0f;

    void Awake()
    {
        m_mesh = GetComponentInChildren<MeshRenderer>();
    }
	
	void Update ()
    {
        m_timer += Time.deltaTime * m_speed;
        if( m_timer > 1.0f )
        {
            // Subtracting 1 keeps the leftover time, but only one step happens per frame, however
            // much time has built up.
            m_timer -= 1.0f;

            Vector3 euler = m_mesh.transform.localEulerAngles;
            euler.y += 90.0f;
            m_mesh.transform.localEulerAngles = euler;

            m_mesh.material = m_blend ? m_materialBlend : m_materialNormal;
        }
	}
}
