using UnityEngine;

/// <summary>
/// Gathers the soldier enemies present when it wakes under this object.
/// </summary>
public class SoldierEnemyController : MonoBehaviour
{
    void Awake()
    {
        SoldierEnemy[] soldiers = FindObjectsOfType( typeof( SoldierEnemy ) ) as SoldierEnemy[];

        foreach( SoldierEnemy soldier in soldiers )
        {
            soldier.transform.parent = transform;
        }
    }
}
