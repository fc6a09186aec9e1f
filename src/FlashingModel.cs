/*
 * Pulses a mesh between two grey levels by driving a copied material's colour from a sine wave
 * every frame. Awake copies the renderer's material and swaps its shader, and Update assigns that
 * copy back to the renderer.
 */
using UnityEngine;

public class FlashingModel : MonoBehaviour
{
    public float                m_speed = 10.0f;
    public float                m_max = 1.0f;
    public float                m_min = 0.0f;

    MeshRenderer                m_mesh;
    Material                    m_material;
    float                       m_timer = 0.0f;

    void Awake()
    {
        m_mesh = GetComponent<MeshRenderer>();
        m_material = new Material( m_mesh.material );
        m_material.shader = Shader.Find( "Sprites/Transparent Colored" );
    }
	
	void Update ()
    {
        m_timer += Time.deltaTime * m_speed;
        // Maps the sine's -1..1 range to 0..1; for example, sin 0 gives t 0.5 and a grey halfway
        // between m_min and m_max.
        float t = ( Mathf.Sin( m_timer ) + 1.0f ) * 0.5f;

        Color col = Color.white;
        col.r = col.g = col.b = Mathf.Lerp( m_min, m_max, t );

        m_material.SetColor( "_Color", col );
        m_mesh.material = m_material;
	}
}
