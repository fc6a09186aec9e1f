/*
 * Acts as the agent's side of a path planning request: it sends requests to a PathManagerComponent
 * found in the scene, keeps one outstanding query, and passes the manager's result to callbacks
 * given with the request. Start finds the manager, and RequestPath and the other methods use it
 * without a null check, so they rely on Start having found one. Enabling or disabling the
 * component drops any pending query. After a success, a coroutine removes that query from the
 * manager one frame later.
 */
using System.Collections;
using UnityEngine;
using SimpleAI.Navigation;

class SimplePathRequester : MonoBehaviour, IPathAgent
    {
        /// <summary>
        /// When this is not set beforehand, Start fills it with the first PathManagerComponent
        /// found in the scene.
        /// </summary>
        PathManagerComponent m_pathManager;
        IPathRequestQuery m_query;
        OnPathAgentRequestSucceededCallback m_succeededCallback;
        OnPathAgentRequestFailedCallback m_failedCallback;

        void Start()
        {
            if (m_pathManager == null)
            {
                m_pathManager = FindObjectOfType(typeof(PathManagerComponent)) as PathManagerComponent;
            }
        }

        void OnEnable()
        {
            if(m_pathManager != null)
            {
                m_pathManager.RemoveRequest(m_query);
            }

            m_query = null;
        }

        void OnDisable()
        {
            if(m_pathManager != null)
            {
                m_pathManager.RemoveRequest(m_query);
            }
            m_query = null;
        }

        bool IsPositionBlocked(Vector3 position)
        {
            // Maps the world position to a path terrain node index and asks whether that node is
            // blocked.
            int nodeIndex = m_pathManager.PathTerrain.GetPathNodeIndex(position);
            return m_pathManager.PathTerrain.IsNodeBlocked(nodeIndex);
        }

        public bool RequestPath(Vector3 startPosition, Vector3 endPosition, OnPathAgentRequestSucceededCallback succeedCallback, OnPathAgentRequestFailedCallback failedCallback)
        {
            m_succeededCallback = succeedCallback;
            m_failedCallback = failedCallback;
            NavTargetPos target = new NavTargetPos(endPosition, m_pathManager.PathTerrain);

            //See if the start position is blocked and if so try and move it away a little bit
            if (IsPositionBlocked(startPosition) == true)
            {
                // When the start is blocked, this tries 2-unit steps in four diagonal directions
                // in order: forward-right, back-right, back-left, then forward-left. A step is
                // taken when a raycast of length 2 hits nothing on the movement layers and the
                // offset point is not blocked. For example, forward-right is (0.707,0,0.707),
                // which moves the start by about (1.414,0,1.414). When all four fail, the blocked
                // start is kept.
                Vector3 forwardRight = (Vector3.right + Vector3.forward).normalized;
                if (Physics.Raycast(startPosition, forwardRight, 2, (int)LayerManager.m_playerMovementLayers) == false && IsPositionBlocked(startPosition + (forwardRight * 2)) == false)
                {
                    startPosition = startPosition + (forwardRight * 2);
                }
                else
                {
                    Vector3 backRight = (Vector3.right - Vector3.forward).normalized;
                    if (Physics.Raycast(startPosition, backRight, 2, (int)LayerManager.m_playerMovementLayers) == false && IsPositionBlocked(startPosition + (backRight * 2)) == false)
                    {
                        startPosition = startPosition + (backRight * 2);
                    }
                    else
                    {
                        Vector3 backLeft = (-Vector3.forward - Vector3.right).normalized;
                        if (Physics.Raycast(startPosition, backLeft, 2, (int)LayerManager.m_playerMovementLayers) == false && IsPositionBlocked(startPosition + (backLeft * 2)) == false)
                        {
                            startPosition = startPosition + (backLeft * 2);
                        }
                        else
                        {
                            Vector3 forwardLeft = (Vector3.forward - Vector3.right).normalized;
                            if (Physics.Raycast(startPosition, forwardLeft, 2, (int)LayerManager.m_playerMovementLayers) == false && IsPositionBlocked(startPosition + (forwardLeft * 2)) == false)
                            {
                                startPosition = startPosition + (forwardLeft * 2);
                            }
                        }
                    }
                }
            }

            // An infinite limit puts no cap on the planned search.
            PathPlanParams pathParams = new PathPlanParams(startPosition, target, float.PositiveInfinity);

            // Removing the earlier query first means each agent has at most one request with the
            // manager.
            m_pathManager.RemoveRequest(m_query);
            m_query = m_pathManager.RequestPathPlan(pathParams, this);

            // A null query means the manager did not accept the request.
            if (m_query == null)
            {
                return false;
            }

            return true;
        }

        public bool IsRequestActive()
        {
            return m_query != null;
        }

        public void CancelActiveRequest()
        {
            if (m_query == null)
            {
                return;
            }

            m_pathManager.RemoveRequest(m_query);
            m_query = null;
        }

        public Vector3 GetPathAgentFootPos()
        {
            return m_pathManager.PathTerrain.GetValidPathFloorPos(transform.position);
        }

        public void OnPathAgentRequestSucceeded(IPathRequestQuery request)
        {
            // Unity cannot start a coroutine on an inactive object, so the whole success path,
            // including the callback, is skipped while the object is inactive.
            if(gameObject.activeInHierarchy)
            {
                // The coroutine runs up to its first yield right away, so it captures the current
                // query before the callback can replace it with a new RequestPath.
                StartCoroutine(RemoveRequest());
                m_succeededCallback(m_pathManager.PathTerrain, request);
            }
        }

        public void OnPathAgentRequestFailed()
        {
            // The callback runs before m_query is cleared.
            m_failedCallback();
            m_query = null;
        }

        IEnumerator RemoveRequest()
        {
            IPathRequestQuery query = m_query;
            // Waits one frame so the manager still holds the request while the success callback
            // uses it.
            yield return 0;
            m_pathManager.RemoveRequest(query);

            // This clears the field only when no newer request has replaced the captured one, so a
            // new request made from the callback survives.
            if (m_query == query)
            {
                m_query = null;
            }
        }
    }
