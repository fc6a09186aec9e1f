/*
 * Shows lock-on reticles over targets on a HUD camera. When a reticle's animation finishes, it is
 * swapped for a target icon and the target's blob shadow is hidden. AddTarget queues a target with
 * a free reticle from a fixed set of five made in Awake. Update starts queued reticles 0.2 seconds
 * apart, keeps playing ones over their targets and ends them when the animation stops.
 * RemoveTarget undoes all of this for one target, and icons come from a pool of 16.
 */
using UnityEngine;
using System.Collections.Generic;

internal class TargetReticles : MonoBehaviour
{
    public Camera m_hudCamera;
    public GameObject m_reticlePrefab;
    /// <summary>
    /// Capacity 5 sets how many reticles Awake creates, since its loop runs up to Capacity while
    /// the list is still empty.
    /// </summary>
    private List<GameObject> m_reticlePool= new List<GameObject>(5);
    private GameObjectPool m_targetIconPool;
    /// <summary>
    /// AddTarget refuses new targets once this holds as many entries as its capacity of 5.
    /// </summary>
    private List<ReticleAnim> m_animQueue = new List<ReticleAnim>(5);
    private List<ReticleAnim> m_playingAnims = new List<ReticleAnim>(5);

    private struct ReticleAnim
    {
        public GameObject m_reticle;
        public Transform m_target;
    }

    /// <summary>
    /// Countdown to starting the next queued reticle; reset to 0.2 after each start and held at 0
    /// while the queue is empty.
    /// </summary>
    private float m_playTimer;

    private	static TargetReticles	g_instance = null;

    /////////////////////////////////////////////////
    /// MonoBehaviour methods
    private void Awake()
    {
        g_instance = this;

        for (int iReticle = 0; iReticle < m_reticlePool.Capacity; ++iReticle)
        {
            GameObject reticle = Instantiate(m_reticlePrefab) as GameObject;
            // Reticles are parented beside this object, not under it, and are put on the HUD
            // layer, starting inactive.
            reticle.transform.parent = transform.parent;
            GameObjectUtils.SetLayersRecursive(reticle.transform, LayerMask.NameToLayer("HUD"));
            GameObjectUtils.SetActiveRecursively(reticle, false);
            m_reticlePool.Add(reticle);
        }

        GameObject targetIconPrefab = Resources.Load("Extraction15/UI/TargetIcon", typeof(GameObject)) as GameObject;
        m_targetIconPool = new GameObjectPool(targetIconPrefab, transform, 16, true);
    }

    private void Update()
    {
        // Runs backwards because EndTargetAnim removes the current entry from m_playingAnims.
        for (int iReticle = m_playingAnims.Count - 1; iReticle >= 0; --iReticle )
        {
            ReticleAnim anim = m_playingAnims[iReticle];
            if ( anim.m_reticle.GetComponent<Animation>().isPlaying )
            {
                // Projects the target through the main camera to screen space and back into the
                // HUD camera's world space, so the reticle sits over the target.
                Vector3 targetScreenPos = Camera.main.WorldToScreenPoint(anim.m_target.transform.position);
                anim.m_reticle.transform.position = m_hudCamera.ScreenToWorldPoint(targetScreenPos);
            }
            else
            {
                // A finished animation whose target is inactive stays in the list and is checked
                // again next frame.
                if (anim.m_target.gameObject.activeInHierarchy)
                {
                    EndTargetAnim(anim);
                }
            }
        }

        if (m_animQueue.Count > 0)
        {
            m_playTimer -= Time.deltaTime;

            // Example: with three targets queued at once, the first starts on the next frame and
            // the others follow roughly 0.2 and 0.4 seconds later.
            if ( m_animQueue.Count > 0 && m_playTimer <= 0.0f)
            {
                // A null reticle means AddTarget found no free reticle; that entry is dropped with
                // a warning.
                if ( m_animQueue[0].m_reticle != null )
                {
                    GameObjectUtils.SetActiveRecursively(m_animQueue[0].m_reticle, true);
                    m_animQueue[0].m_reticle.GetComponent<Animation>().Play();
                    m_playingAnims.Add(m_animQueue[0]);
                }
                else
                {
                    Debug.LogWarning("NULL reticule");
                }
                m_animQueue.RemoveAt(0);
                m_playTimer = 0.2f;
            }
        }
        else
        {
            m_playTimer = 0.0f;
        }
    }

    public void AddTarget(Transform target)
    {
        if (m_animQueue.Count < m_animQueue.Capacity)
        {
            ReticleAnim animObject;
            animObject.m_reticle = null;

            // Find an reticule animation that isn't playing right now.
            foreach (GameObject reticle in m_reticlePool)
            {
                // Only animation state decides whether a reticle is free; the first one not
                // playing is taken, or none if all are playing.
                if (false == reticle.GetComponent<Animation>().isPlaying)
                {
                    animObject.m_reticle = reticle;
                    break;
                }
            }

            // If the next lock queue is going to be the one playing now, start playing it.
            if (m_animQueue.Count == 0 && animObject.m_reticle != null)
            {
                GameObjectUtils.SetActiveRecursively(animObject.m_reticle, true);
                animObject.m_reticle.GetComponent<Animation>().Play();
            }
            animObject.m_target = target;
            // The entry is queued even when started above; with the timer at 0, the next Update
            // moves it into m_playingAnims.
            m_animQueue.Add(animObject);
        }
    }

    public void RemoveTarget(Transform target)
    {
        // Find the target in the playing animations list and stop it.
        RemoveTargetFromList(target, m_playingAnims);
        RemoveTargetFromList(target, m_animQueue);

        // Show the target's shadow again.
        Transform shadowTransform = target.FindChild("BlobShadow");
        if (shadowTransform != null)
        {
            shadowTransform.GetComponent<MeshRenderer>().enabled = true;
        }

        RemoveTargetIcon(target);
    }

    private void RemoveTargetFromList(Transform target, List<ReticleAnim> list)
    {
        // Stops at the first match; breaking right after Remove also avoids continuing a foreach
        // over a list that has just changed. ReticleAnim is a struct, so Remove matches by field
        // values.
        foreach (ReticleAnim anim in list)
        {
            if (anim.m_target == target)
            {
                GameObjectUtils.SetActiveRecursively(anim.m_reticle, false);
                list.Remove(anim);
                break;
            }
        }
    }

    private void EndTargetAnim(ReticleAnim anim)
    {
        Transform shadowTransform = anim.m_target.FindChild("BlobShadow");
        if (shadowTransform != null)
        {
            shadowTransform.GetComponent<MeshRenderer>().enabled = false;
        }

        // Reuses an icon already under the target by turning its rendering back on; otherwise
        // takes one from the pool, 0.2 units above the target.
        TargetIcon icon = anim.m_target.GetComponentInChildren<TargetIcon>();
        if (icon == null)
        {
            m_targetIconPool.Instantiate(anim.m_target, Vector3.up * 0.2f, Quaternion.identity);
        }
        else
        {
            GameObjectUtils.ToggleRendering(icon.transform, true);
        }

        GameObjectUtils.SetActiveRecursively(anim.m_reticle, false);
        m_playingAnims.Remove(anim);
    }

    /// <summary>
    /// Pooled icons go back to the pool; others are only hidden, matching how EndTargetAnim shows
    /// them again.
    /// </summary>
    public void RemoveTargetIcon(Transform root, TargetIcon icon=null)
    {
        if (icon == null)
        {
            icon = root.GetComponentInChildren<TargetIcon>();
        }

        if (icon != null)
        {
            if (icon.m_isPooled)
            {
                m_targetIconPool.ReturnToPool(icon.gameObject);
            }
            else
            {
                GameObjectUtils.ToggleRendering(icon.transform, false);
            }
        }
    }

    public static TargetReticles Instance()
    {
        return g_instance;
    }
}
