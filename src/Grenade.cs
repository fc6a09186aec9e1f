/*
 * Flies a grenade along a one-second arc, hands it to physics, waits a short fuse and explodes.
 * Shoot resets the flight. While IN_AIR, Update advances m_flightT through CalcFlightPosition; at
 * the end of the arc it switches to LANDED with a bounce and a launch velocity. After the fuse it
 * sends OnExplode to this object, applies ExplosionUtils damage, deactivates the grenade and shows
 * its explosion effect. OnCollisionEnter can cut the flight short once m_flightT nears m_hitT.
 */
using UnityEngine;

internal class Grenade : MonoBehaviour
{
    public GameObject m_explosion;

    float m_interpTime = 1.0f;

    public float m_exlosionRadius = 5.0f;
    public float m_damage = 1.0f;

    public float m_knockBackImpulse = 1.0f;

    Transform m_transform;
    BounceOnYPlane m_bounceBehaviour;

    Vector3 m_startPosition;
    Vector3 m_targetPosition;
    Vector3 m_lastPosition;

    float m_midPointHeight;

    float m_interpSpeed = 1.0f;
    float m_flightT;
    float m_hitT;

    float m_explosionTimer = 0.0f;

    enum eState
    { 
        IN_AIR,
        LANDED,
        BLOWING_UP
    }

    eState m_state = eState.IN_AIR;



    void Awake()
    {
        m_transform = transform;

        m_bounceBehaviour = gameObject.GetComponent<BounceOnYPlane>();

        // The prefab reference is replaced by a hidden instance parented to the grenade. Shoot
        // reparents it to the grenade's parent so it stays active when the grenade is deactivated.
        m_explosion = Instantiate(m_explosion, Vector3.zero, Quaternion.identity) as GameObject;
        m_explosion.transform.parent = transform;
        GameObjectUtils.EnableRecursive(m_explosion.transform, false);
    }

	public void Shoot(Vector3 startPosition, Vector3 targetPosition, float targetHeight, float hitT)
    {
        m_transform.position = startPosition;
        m_startPosition = startPosition;
        m_targetPosition = targetPosition;
        m_midPointHeight = targetHeight;

        m_interpSpeed = (1.0f / m_interpTime);
        m_flightT = 0.0f;
        m_hitT = hitT;

        m_bounceBehaviour.enabled = false;

        // A fuse of 0.5 s, counted from landing.
        m_explosionTimer = 0.5f;
        m_state = eState.IN_AIR;

        GameObjectUtils.EnableRecursive(m_explosion.transform, false);
        m_explosion.transform.parent = transform.parent;
    }

    /// <summary>
    /// A quadratic Bézier in height with the control point at twice midPointHeight, while x and z
    /// move linearly. With both ends at y 0 and midPointHeight 1, t 0.5 gives lower 1 and upper 1,
    /// so the peak is exactly 1.
    /// </summary>
    public static Vector3 CalcFlightPosition(Vector3 startPos, Vector3 targetPos, float midPointHeight, float t)
    {
        Vector3 final = Vector3.Lerp(startPos, targetPos, t);

        midPointHeight = midPointHeight*2.0f;

        float lower = Mathf.Lerp(startPos.y, midPointHeight, t);
        float upper = Mathf.Lerp(midPointHeight, targetPos.y, t);

        final.y = Mathf.Lerp(lower, upper, t);

        return final;
    }

	void Update()
    {
        if (m_state == eState.IN_AIR)
        {
            m_flightT += m_interpSpeed * Time.deltaTime;

            if (m_flightT < 1.0f)
            {
                m_transform.position = CalcFlightPosition(m_startPosition, m_targetPosition, m_midPointHeight, m_flightT);
            }
            else
            {
                m_bounceBehaviour.enabled = true;
                rigidbody.isKinematic = false;

                // Carries on at the arc's horizontal speed with a fixed downward speed, clamped to
                // 10. For example, 4 units over the flight gives (4, -9.81), length about 10.6,
                // which is scaled down to 10.
                Vector3 velocity = (m_targetPosition - m_startPosition) * m_interpSpeed;
                velocity.y = -9.81f * m_interpTime;

                rigidbody.velocity = Vector3.ClampMagnitude(velocity, 10);
                m_state = eState.LANDED;
            }
        }
        else if (m_state == eState.LANDED)
        {
            m_explosionTimer -= Time.deltaTime;

            if (m_explosionTimer < 0.0f)
            {
                gameObject.SendMessage("OnExplode", SendMessageOptions.DontRequireReceiver);

                int targetsKilled = ExplosionUtils.CreateExplosion(transform.position, m_exlosionRadius, m_damage, m_knockBackImpulse, true);

                gameObject.SetActive(false);

                m_explosion.gameObject.SetActive(true);
                m_explosion.transform.position = transform.position;
                GameObjectUtils.EnableRecursive(m_explosion.transform, true);
                m_explosion.SendMessage("OnExplode", SendMessageOptions.DontRequireReceiver);

                m_state = eState.BLOWING_UP;
                
                // The kill message is only posted when the blast killed at least one target.
                if (targetsKilled > 0)
                {
                    if (BuildSettings.UseLocalisedStrings())
                    {
                        MessageManager2d.Instance().AddSecondaryMessage(string.Format(Localization.instance.Get("TEXT_Hud_Msg_Grenade_Kill"), targetsKilled), 3.0f);
                    }
                    else
                    {
                        MessageManager2d.Instance().AddSecondaryMessage("GRENADE KILL x" + targetsKilled, 3.0f);
                    }

                    StatsData.Instance().OnGrenadeKill(targetsKilled);
                }                
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only collisions from 0.1 before m_hitT onward count. Objects on the player bullet
        // collision layers are ignored by testing the collider's layer bit against that mask.
        if ((m_flightT >= m_hitT - 0.1f) && (((1 << collision.collider.gameObject.layer) & LayerManager.m_playerBulletCollisionLayers.value) == 0))
        {
            m_bounceBehaviour.enabled = true;
            rigidbody.isKinematic = false;

            Vector3 velocity = (m_targetPosition - m_startPosition) * m_interpSpeed;
            velocity.y = -9.81f * m_interpTime;

            rigidbody.velocity = Vector3.ClampMagnitude(velocity, 10);

            // A zero timer makes the next LANDED update explode at once.
            m_explosionTimer = 0.0f;
            m_state = eState.LANDED;
        }
    }
}
