/*
 * Places a leaderboard marker on the globe at a score's coordinates, or at its region's
 * coordinates when the score has none, and shows, hides or scales its child Blip.
 */
using UnityEngine;

class ScoreFlare : MonoBehaviour
{
    private GameObject m_blip;
    public float longC = 0.0f;
    public float latC = 0.0f;

    void Awake()
    {
        // Requires a child named Blip, which starts hidden.
        m_blip = transform.FindChild("Blip").gameObject;
        GameObjectUtils.SetActiveRecursively(m_blip, false);
    }

    public void Init(LeaderboardData.Score score, int regionID)
    {
        if (score.HasLongLat())
        {
            longC = score.GetLong();
            latC = score.GetLat();
        }
        else
        {
            RegionData rd = WorldLocationData.Instance().GetRegion(regionID);
            longC = rd.m_long;
            latC = rd.m_lat;
        }

        Globe.Instance().SetOnGlobe(longC, latC, transform);
        GameObjectUtils.SetActiveRecursively(m_blip, false);
    }

    public void ShowBlip()
    {
        GameObjectUtils.SetActiveRecursively(m_blip, true);
    }

    public void HideBlip()
    {
        GameObjectUtils.SetActiveRecursively(m_blip, false);
    }

    public void SetFOVScale(float scale)
    {
        // Mathf.Lerp clamps scale to 0..1: scale 0 keeps full size, 1 gives a quarter, and 0.5
        // gives 0.625.
        m_blip.transform.localScale = Vector3.one * Mathf.Lerp(1.0f, 0.25f, scale);
    }
}
