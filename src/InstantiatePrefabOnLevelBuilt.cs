/*
 * On OnLevelBuilt, spawns m_prefab at this object's position and rotation under the same parent,
 * then destroys this object. With a positive m_instantiateTime, the spawned object stays inactive
 * for that many seconds first. This object is destroyed only after that delay, because the
 * coroutine runs on it.
 */
using UnityEngine;
using System.Collections;

public class InstantiatePrefabOnLevelBuilt : MonoBehaviour
{
    public GameObject m_prefab;
    public float m_instantiateTime = -1.0f;

    public void OnLevelBuilt()
    {
        if (m_prefab == null)
        {
            Debug.LogWarning("prefab not set in InstantiatePrefabOnLevelBuilt - " + name);
            return;
        }

        GameObject createdObj = Instantiate(m_prefab, transform.position, transform.rotation) as GameObject;
        createdObj.transform.parent = transform.parent;

        // Zero or the default -1 means the object is shown at once.
        if( m_instantiateTime > 0.0f )
        {
            StartCoroutine( WaitForInstantiateTime( createdObj ) );
        }
        else
        {
            Destroy(gameObject);
        }
    }

    IEnumerator WaitForInstantiateTime( GameObject obj )
    {
        GameObjectUtils.SetActiveRecursively( obj, false );        
        yield return new WaitForSeconds( m_instantiateTime );
        GameObjectUtils.SetActiveRecursively( obj, true );        

        Destroy( gameObject );
    }
}
