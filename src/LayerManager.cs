/*
 * Looks up named physics layers when it wakes and stores their indices, masks that combine them,
 * and layer pairs whose collisions are ignored. Everything is published as static fields for the
 * rest of the game. Until some instance's Awake has run, the indices hold -1 and the masks are
 * empty, so callers only read valid values after that.
 */
using UnityEngine;

public class LayerManager : MonoBehaviour {

    // layer bit masks
    public static int m_playerLayerBit = -1;
    public static int m_defectedEnemyLayerBit = -1;
    public static int m_enemyLayerBit = -1;
    public static int m_sceneryLayerBit = -1;
    public static int m_worldLayerBit = -1;
    public static int m_playerTriggerLayerBit = -1;
    public static int m_shootableWorldLayerBit = -1;
    public static int m_doorLayer = -1;
    
    /// <summary>
    /// Each mask is a bitwise OR of 1 &lt;&lt; layer index. For example, layers 8 and 9 give 256 |
    /// 512 = 768.
    /// </summary>
    static public LayerMask m_aiWayPointSightLayers;
    static public LayerMask m_solidWorldLayers;
    static public LayerMask m_civilianSightLayers;
    static public LayerMask m_playerAttackableLayers;
    static public LayerMask m_missileDroneAttackableLayers;
    static public LayerMask m_defectedAttackableLayers;
    static public LayerMask m_enemyAttackableLayers;
    static public LayerMask m_playerBulletCollisionLayers;
    static public LayerMask m_enemyBulletCollisionLayers;
    static public LayerMask m_playerMovementLayers;
    static public LayerMask m_doorHelperTriggerLayers;
    static public LayerMask m_explosionEffectedLayers;
    static public LayerMask m_explosionWorldLayers;
    static public LayerMask m_spawnLayers;

	void Awake()
    {
        m_worldLayerBit = LayerMask.NameToLayer("World");
        // WorldNoBullets and DoorHelperTrigger are kept only as locals, so afterwards they can be
        // reached only through the masks built here.
        int worldNoBullet = LayerMask.NameToLayer("WorldNoBullets");
        m_enemyLayerBit = LayerMask.NameToLayer("Enemy");
        m_playerLayerBit = LayerMask.NameToLayer("Player");
        m_defectedEnemyLayerBit = LayerMask.NameToLayer("DefectedEnemy");
        m_playerTriggerLayerBit = LayerMask.NameToLayer("PlayerTrigger");
        int doorHelperTrigger = LayerMask.NameToLayer("DoorHelperTrigger");
        int doorLayer = LayerMask.NameToLayer("Door");
        m_sceneryLayerBit = LayerMask.NameToLayer("Scenery");
        m_shootableWorldLayerBit = LayerMask.NameToLayer("ShootableWorld");
        m_doorLayer = doorLayer;

        // WorldNoBullets is part of the sight, solid, movement and spawn masks but not either
        // bullet collision mask, so only queries using the bullet masks skip it.
        m_aiWayPointSightLayers = 1 << m_worldLayerBit | 1 << (worldNoBullet) | 1 << (m_shootableWorldLayerBit);
        m_solidWorldLayers = 1 << (m_worldLayerBit) | 1 << (worldNoBullet) | 1 << doorLayer | 1 << m_shootableWorldLayerBit;
        m_civilianSightLayers = 1 << (m_worldLayerBit) | 1 << (worldNoBullet) | 1 << (doorLayer) | 1 << (m_shootableWorldLayerBit) | 1 << m_playerLayerBit;
        m_explosionWorldLayers = 1 << (m_worldLayerBit) | 1 << (doorLayer);

        m_playerMovementLayers = 1 << m_worldLayerBit | 1 << (worldNoBullet) | 1 << (m_shootableWorldLayerBit);

        // The player side targets Enemy, DefectedEnemy and ShootableWorld. Enemies target Player
        // and DefectedEnemy, and defected enemies and missile drones target only Enemy.
        m_playerAttackableLayers = 1 << (m_enemyLayerBit) | 1 << (m_defectedEnemyLayerBit) | 1 << (m_shootableWorldLayerBit);

        m_missileDroneAttackableLayers = 1 << (m_enemyLayerBit);

        m_defectedAttackableLayers = 1 << (m_enemyLayerBit);
        m_enemyAttackableLayers = 1 << (m_playerLayerBit) | 1 << (m_defectedEnemyLayerBit);

        m_playerBulletCollisionLayers = 1 << (m_worldLayerBit) | 1 << (m_enemyLayerBit) | 1 << (doorLayer) | 1 << (m_defectedEnemyLayerBit) | 1 << (m_shootableWorldLayerBit);
        m_enemyBulletCollisionLayers = 1 << (m_worldLayerBit) | 1 << (m_playerLayerBit) | 1 << (doorLayer) | 1 << (m_defectedEnemyLayerBit) | 1 << (m_shootableWorldLayerBit);

        m_doorHelperTriggerLayers = 1 << doorHelperTrigger;

        m_explosionEffectedLayers = 1 << (m_enemyLayerBit) | 1 << (m_defectedEnemyLayerBit) | 1 << (m_playerLayerBit) | 1 << (m_shootableWorldLayerBit);

        m_spawnLayers = 1 << m_worldLayerBit | 1 << (worldNoBullet) | 1 << (doorLayer) | 1 << (m_shootableWorldLayerBit) | 1 << m_playerLayerBit | 1 << (m_enemyLayerBit);

        // setup ignored layers
        Physics.IgnoreLayerCollision(m_worldLayerBit, m_shootableWorldLayerBit);
        // PlayerTrigger is set to ignore World, ShootableWorld, Enemy, DefectedEnemy,
        // DoorHelperTrigger and Door.
        Physics.IgnoreLayerCollision(m_worldLayerBit, m_playerTriggerLayerBit);        
        Physics.IgnoreLayerCollision(m_worldLayerBit, doorLayer);
        Physics.IgnoreLayerCollision(m_shootableWorldLayerBit, m_playerTriggerLayerBit);
        Physics.IgnoreLayerCollision(m_shootableWorldLayerBit, doorLayer);
        Physics.IgnoreLayerCollision(m_enemyLayerBit, m_playerTriggerLayerBit);
        Physics.IgnoreLayerCollision(m_enemyLayerBit, doorHelperTrigger);
        Physics.IgnoreLayerCollision(m_defectedEnemyLayerBit, m_playerTriggerLayerBit);
        Physics.IgnoreLayerCollision(m_defectedEnemyLayerBit, doorHelperTrigger);
        Physics.IgnoreLayerCollision(m_playerTriggerLayerBit, doorHelperTrigger);
        Physics.IgnoreLayerCollision(m_playerTriggerLayerBit, doorLayer);
    }
}
