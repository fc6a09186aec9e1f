/*
 * Manages the outro helicopter pickup. Awake loads the prefab. Start waits for the extraction area
 * under the world grid, instantiates the outro at the spawn point beside it and hides it.
 * CallForExtraction shows and plays it once, and the query methods read the pickup component and
 * area. Queries that touch m_pickupComponent depend on Start having finished.
 */
using UnityEngine;
using System.Collections;

public class GameModeExtractionLogic : MonoBehaviour
{
    private GameObject m_extractionSequence;
    private OspreyPickup m_pickupComponent;
    private ExtractionArea m_extractionArea;
    private bool m_helicopterTriggered;

    void Awake()
    {
        m_extractionSequence = Resources.Load("IntroOutro/OutroOsprey", typeof(GameObject)) as GameObject;
    }

    IEnumerator Start()
    {
        m_extractionArea = WorldGrid.Instance().GetComponentInChildren<ExtractionArea>();
        // Polls once per frame until the world grid holds an extraction area.
        while (m_extractionArea == null)
        {
            yield return 0;
            m_extractionArea = WorldGrid.Instance().GetComponentInChildren<ExtractionArea>();
        }

        // The spawn point is searched for among the children of the area's parent.
        PlayerSpawnPoint spawnPoint = m_extractionArea.transform.parent.GetComponentInChildren<PlayerSpawnPoint>();
        // Replaces the prefab reference with the spawned instance.
        m_extractionSequence = Instantiate(m_extractionSequence, spawnPoint.transform.position, Quaternion.identity) as GameObject;
        m_pickupComponent = m_extractionSequence.GetComponentInChildren<OspreyPickup>();
        // Kept hidden until extraction is called.
        GameObjectUtils.SetActiveRecursively(m_extractionSequence, false);
        m_extractionArea.gameObject.SetActive(true);
    }

    void Update()
    {

    }

    /// <summary>
    /// Only the first call has any effect. fastEntrance skips the first 5 s of the "Outro_Landing"
    /// animation, and forcePlayerIntoChopper puts the player straight in.
    /// </summary>
    public void CallForExtraction(bool fastEntrance, bool forcePlayerIntoChopper)
    {
        if (m_helicopterTriggered == false)
        {
            GameObjectUtils.SetActiveRecursively(m_extractionSequence, true);
            if (forcePlayerIntoChopper)
            {
                m_pickupComponent.ForcePlayerIntoChopper();
            }
            m_helicopterTriggered = true;
            GameObjectUtils.PlayAnimations(m_extractionSequence);
            if (fastEntrance)
            {
                AnimationState landingAnimation = GameObjectUtils.FindAnimationStateInChildren(m_extractionSequence, "Outro_Landing");
                landingAnimation.time = 5.0f;
            }

            MusicManager.Instance().OnExtractionCalled();
        }
    }

    public void OnTimeUp()
    {
        m_pickupComponent.OnTimeUp();
    }

    public bool IsPlayerInArea()
    {
        return m_extractionArea != null && m_extractionArea.IsPlayerInArea();
    }

    public bool IsExtractionCalled()
    {
        return m_helicopterTriggered;
    }

    /// <summary>
    /// False before extraction is called, whatever the pickup reports.
    /// </summary>
    public bool IsPlayerExtracted()
    {
        return m_helicopterTriggered && m_pickupComponent.IsPlayerInChopper();
    }

    public bool HasHelicopterTakenOff()
    {
        return m_pickupComponent.IsLeaving();
    }

    /// <summary>
    /// Seconds elapsed, in Time.time, since the takeoff time the pickup recorded.
    /// </summary>
    public float GetTimeSinceHelicopterTakeOff()
    {
        return Time.time - m_pickupComponent.GetHelicopterTakeOffTime();
    }

    /// <summary>
    /// Returns 0 until extraction is called.
    /// </summary>
    public int GetCiviliansSaved()
    {
        if (m_helicopterTriggered == true)
        {
            return m_pickupComponent.GetNumCiviliansInChopper();
        }
        else
        {
            return 0;
        }
    }

    public int GetCiviliansInExtractionArea()
    {
        return m_extractionArea.GetNumCiviliansInArea();
    }

    public bool IsEveryoneInChopper()
    {
        return m_pickupComponent != null && m_pickupComponent.IsEveryoneInChopper();
    }

    public ExtractionArea GetExtractionArea()
    {
        return m_extractionArea;
    }
}
