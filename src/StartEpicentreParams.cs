using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How EpicentreControl starts one epicentre: a city not yet infected, at an angle (degrees round
/// the globe's centre) from the player's base within the range given, becomes an epicentre and
/// breaks out along m_numLinksToInfect of its links.
/// </summary>
[Serializable]
public class StartEpicentreParams
{
    public float m_minAngleFromBase = 10.0f;
    public float m_maxAngleFromBase = 60.0f;
    public int m_numLinksToInfect = 1;

    /// <summary>
    /// Picks one of the cities in range at random; with none in range, the free city whose angle
    /// is nearest the range. Does nothing when every city is infected or an epicentre already.
    /// </summary>
    public void CreateEpicentre()
    {
        Vector3 basePosition = Globe.Instance().GetPosition(GlobeDataController.Instance().GetBaseCoords());

        List<GlobeLocationData> inRange = new List<GlobeLocationData>();
        GlobeLocationData nearest = null;
        float nearestMiss = float.MaxValue;

        foreach (GlobeLocationData location in GlobeDataController.Instance().GetLocations())
        {
            if (location.GetLocationType() != GlobeLocationData.eLocationType.CITY
                || location.IsInfected()
                || OutbreakDataController.Instance().IsEpicentre(location))
            {
                continue;
            }

            float angle = Vector3.Angle(basePosition, Globe.Instance().GetPosition(location.GetCoords()));
            float miss = Mathf.Max(m_minAngleFromBase - angle, angle - m_maxAngleFromBase);

            if (miss <= 0.0f)
            {
                inRange.Add(location);
            }
            else if (miss < nearestMiss)
            {
                nearestMiss = miss;
                nearest = location;
            }
        }

        GlobeLocationData epicentre = inRange.Count > 0 ? inRange[UnityEngine.Random.Range(0, inRange.Count)] : nearest;
        if (epicentre == null)
        {
            Debug.LogWarning("No free city left for a new epicentre");
            return;
        }

        OutbreakDataController.Instance().AddEpicentreLocation(epicentre);
        epicentre.StartOutbreak(m_numLinksToInfect);
    }
}
