// Stand-in for the SimpleAI path-planning library (third-party): one path request and its planning, an
// A* search over the terrain's nodes from the start's node to the target's node.
using System.Collections.Generic;
using UnityEngine;

namespace SimpleAI.Navigation
{
    internal class PathRequest : IPathRequestQuery
    {
        private readonly PathPlanParams m_params;
        private readonly IPathAgent m_agent;
        private readonly int m_frameRequested;
        private List<int> m_solution;

        public PathRequest(PathPlanParams pathParams, IPathAgent agent, int frameRequested)
        {
            m_params = pathParams;
            m_agent = agent;
            m_frameRequested = frameRequested;
        }

        public IPathAgent Agent
        {
            get { return m_agent; }
        }

        public int FrameRequested
        {
            get { return m_frameRequested; }
        }

        /// <summary>Searches for the path; true when one was found (no longer than the limit).</summary>
        public bool Plan(IPathTerrain terrain)
        {
            m_solution = null;
            int start = terrain.GetPathNodeIndex(m_params.StartPosition);
            int goal = terrain.GetPathNodeIndex(m_params.Target.Position);
            // The start may stand in a blocked cell (the agent is there already); the goal may not.
            if (start < 0 || goal < 0 || terrain.IsNodeBlocked(goal))
            {
                return false;
            }

            Vector3 goalPos = terrain.GetPathNodePos(goal);
            Dictionary<int, float> cost = new Dictionary<int, float>();
            Dictionary<int, int> cameFrom = new Dictionary<int, int>();
            HashSet<int> closed = new HashSet<int>();
            PriorityQueue<int, float> open = new PriorityQueue<int, float>();
            List<int> neighbours = new List<int>(8);

            cost[start] = 0.0f;
            open.Enqueue(start, (terrain.GetPathNodePos(start) - goalPos).magnitude);
            while (open.Count > 0)
            {
                int node = open.Dequeue();
                if (!closed.Add(node))
                {
                    continue;
                }
                if (node == goal)
                {
                    if (cost[goal] > m_params.MaxPathLength)
                    {
                        return false;
                    }
                    m_solution = new List<int>();
                    for (int step = goal; step != start; step = cameFrom[step])
                    {
                        m_solution.Add(step);
                    }
                    m_solution.Add(start);
                    m_solution.Reverse();
                    return true;
                }

                Vector3 nodePos = terrain.GetPathNodePos(node);
                neighbours.Clear();
                terrain.GetNeighbours(node, neighbours);
                foreach (int next in neighbours)
                {
                    if (closed.Contains(next))
                    {
                        continue;
                    }
                    Vector3 nextPos = terrain.GetPathNodePos(next);
                    float nextCost = cost[node] + (nodePos - nextPos).magnitude;
                    float known;
                    if (!cost.TryGetValue(next, out known) || nextCost < known)
                    {
                        cost[next] = nextCost;
                        cameFrom[next] = node;
                        open.Enqueue(next, nextCost + (nextPos - goalPos).magnitude);
                    }
                }
            }
            return false;
        }

        public void GetSolutionPath(IPathTerrain terrain, ref List<Vector3> path, bool append)
        {
            if (path == null)
            {
                path = new List<Vector3>();
            }
            else if (!append)
            {
                path.Clear();
            }
            if (m_solution == null)
            {
                return;
            }

            // The start's node is where the agent stands; the last node gives way to the target itself.
            for (int i = 1; i < m_solution.Count - 1; ++i)
            {
                path.Add(terrain.GetPathNodePos(m_solution[i]));
            }
            path.Add(m_params.Target.Position);
        }
    }
}
