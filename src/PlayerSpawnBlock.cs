/*
 * In Awake, finds an ExtractionArea among this object's children, then exposes it and can switch
 * its object on. ActivateExtractionArea expects Awake to have found one.
 */
using UnityEngine;

public class PlayerSpawnBlock : MonoBehaviour
{
    ExtractionArea m_extractionArea = null;

    void Awake()
    {
        m_extractionArea = gameObject.GetComponentInChildren<ExtractionArea>();
    }

    public void ActivateExtractionArea()
    {
        m_extractionArea.gameObject.SetActive( true );
    }

    public ExtractionArea GetExtractionArea()
    {
        return m_extractionArea;
    }
}
