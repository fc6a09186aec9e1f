// Stand-in for the SimpleAI path-planning library (third-party): the scene's path manager. It takes path
// requests and answers each one a frame later, from its Update, through the agent's callbacks: succeeded
// with the path found over its terrain, or failed when there is none.
using System.Collections.Generic;
using UnityEngine;

namespace SimpleAI.Navigation
{
    public class PathManagerComponent : MonoBehaviour
    {
        /// <summary>The terrain to plan over; when unset, the one on this object.</summary>
        public PathGridComponent m_pathTerrainComponent;

        private readonly List<PathRequest> m_requests = new List<PathRequest>();

        public IPathTerrain PathTerrain
        {
            get
            {
                if (m_pathTerrainComponent == null)
                {
                    m_pathTerrainComponent = GetComponent<PathGridComponent>();
                }
                return m_pathTerrainComponent;
            }
        }

        /// <summary>Queues a request; null when it cannot be planned (no agent or no terrain).</summary>
        public IPathRequestQuery RequestPathPlan(PathPlanParams pathParams, IPathAgent agent)
        {
            if (pathParams == null || agent == null || PathTerrain == null)
            {
                return null;
            }
            PathRequest request = new PathRequest(pathParams, agent, Time.frameCount);
            m_requests.Add(request);
            return request;
        }

        /// <summary>Drops a request not answered yet (null or an answered one: nothing to do).</summary>
        public void RemoveRequest(IPathRequestQuery request)
        {
            PathRequest pathRequest = request as PathRequest;
            if (pathRequest != null)
            {
                m_requests.Remove(pathRequest);
            }
        }

        private void Update()
        {
            IPathTerrain terrain = PathTerrain;
            if (terrain == null)
            {
                return;
            }

            // Requests made in this frame wait for the next; a callback may remove or add requests.
            List<PathRequest> due = m_requests.FindAll(r => r.FrameRequested < Time.frameCount);
            foreach (PathRequest request in due)
            {
                if (!m_requests.Remove(request))
                {
                    continue;
                }
                if (request.Plan(terrain))
                {
                    request.Agent.OnPathAgentRequestSucceeded(request);
                }
                else
                {
                    request.Agent.OnPathAgentRequestFailed();
                }
            }
        }
    }
}
