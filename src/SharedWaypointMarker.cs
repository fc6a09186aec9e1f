/*
 * Shows one shared model at the average of the target positions of all markers currently reported
 * as moving, and spins it while any are moving. Markers report through SetMoving, which updates
 * the dictionary, recomputes the average, places the model and shows or hides it. Initialise must
 * create the model before it can be placed.
 */
using System.Collections.Generic;
using UnityEngine;


internal class SharedWaypointMarker : MonoBehaviour
{
    private static SharedWaypointMarker g_instance = null;
    private GameObject m_waypointModel;
    private Vector3 m_rotationSpeed = Vector3.zero;
    private Vector3 m_targetPos = Vector3.zero; // where all the markers are going to gravitate towards

    private Dictionary<WaypointMarker, Vector3> m_movingMarkers = new Dictionary<WaypointMarker, Vector3>(3);


    public void Initialise(GameObject model, Vector3 size, Vector3 rotSpeed)
    {
        m_waypointModel = (GameObject)Instantiate(model, Vector3.zero, Quaternion.identity);
        m_waypointModel.transform.localScale = size;
        m_rotationSpeed = rotSpeed;
    }

    private void Awake()
    {
        g_instance = this;
    }

    private void Start()
    {
        GameObjectUtils.ForceMaterialsToLoad(transform);
    }

    private void Update()
    {
        if (m_movingMarkers.Count > 0 && m_rotationSpeed != Vector3.zero)
        {
            Quaternion _rotation = m_waypointModel.transform.rotation;
            // m_rotationSpeed is in degrees per second and only becomes non-zero in Initialise,
            // which creates the model first.
            _rotation *= Quaternion.Euler(m_rotationSpeed.x * Time.deltaTime, m_rotationSpeed.y * Time.deltaTime,
                                          m_rotationSpeed.z * Time.deltaTime);
            m_waypointModel.transform.rotation = _rotation;
        }
    }

    public void SetMoving(WaypointMarker marker, bool state, Vector3 targetPos)
    {
        if (state == true)
        {
            // Targets are keyed by marker, so a repeated report replaces that marker's target; for
            // example, targets (0,0,0) and (4,0,2) average to (2,0,1).
            m_movingMarkers[marker] = targetPos;
            m_targetPos = Vector3.zero;
            foreach(KeyValuePair<WaypointMarker, Vector3> _entry in m_movingMarkers)
            {
                m_targetPos += _entry.Value;
            }
            m_targetPos /= m_movingMarkers.Count;
        }
        else
        {
            // Removing a marker leaves m_targetPos at the last average; once no markers remain,
            // the model is hidden instead.
            if (m_movingMarkers.ContainsKey(marker))
                m_movingMarkers.Remove(marker);
        }

        if (m_waypointModel != null)
        {
            // Move waypoint object
            m_waypointModel.transform.position = m_targetPos;
            m_waypointModel.GetComponentInChildren<MeshRenderer>().enabled = m_movingMarkers.Count > 0;
        }
    }

    public static SharedWaypointMarker Instance()
    {
        return g_instance;
    }
}
