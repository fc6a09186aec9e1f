// Stand-in for the SimpleAI path-planning library (third-party): what a path request asks for.
using UnityEngine;

namespace SimpleAI.Navigation
{
    public class PathPlanParams
    {
        private readonly Vector3 m_startPosition;
        private readonly NavTargetPos m_target;
        private readonly float m_maxPathLength;

        /// <param name="maxPathLength">Longer paths count as none; float.PositiveInfinity for no limit.</param>
        public PathPlanParams(Vector3 startPosition, NavTargetPos target, float maxPathLength)
        {
            m_startPosition = startPosition;
            m_target = target;
            m_maxPathLength = maxPathLength;
        }

        public Vector3 StartPosition
        {
            get { return m_startPosition; }
        }

        public NavTargetPos Target
        {
            get { return m_target; }
        }

        public float MaxPathLength
        {
            get { return m_maxPathLength; }
        }
    }
}
