// Stand-in for the SimpleAI path-planning library (third-party): a position to plan a path to.
using UnityEngine;

namespace SimpleAI.Navigation
{
    public class NavTargetPos
    {
        private readonly Vector3 m_position;

        public NavTargetPos(Vector3 position, IPathTerrain terrain)
        {
            m_position = terrain != null ? terrain.GetValidPathFloorPos(position) : position;
        }

        /// <summary>The target on the terrain's floor.</summary>
        public Vector3 Position
        {
            get { return m_position; }
        }
    }
}
