// Stand-in for the SimpleAI path-planning library (third-party): a grid terrain laid on the floor from
// this object's position along +x (columns) and +z (rows), in square cells. Which cells are blocked is
// set as data (m_blockedNodes, node index = row * m_numberOfColumns + column), since the engine stand-in's
// physics has no obstacles to find.
using System.Collections.Generic;
using UnityEngine;

namespace SimpleAI.Navigation
{
    public class PathGridComponent : MonoBehaviour, IPathTerrain
    {
        public int m_numberOfRows = 10;
        public int m_numberOfColumns = 10;
        public float m_cellSize = 1.0f;
        /// <summary>Indices of the cells that cannot be walked on.</summary>
        public int[] m_blockedNodes = new int[0];

        private int[] m_blockedNodesRead;
        private readonly HashSet<int> m_blocked = new HashSet<int>();

        public int GetPathNodeIndex(Vector3 position)
        {
            Vector3 origin = transform.position;
            int column = Mathf.FloorToInt((position.x - origin.x) / m_cellSize);
            int row = Mathf.FloorToInt((position.z - origin.z) / m_cellSize);
            if (column < 0 || column >= m_numberOfColumns || row < 0 || row >= m_numberOfRows)
            {
                return -1;
            }
            return row * m_numberOfColumns + column;
        }

        public bool IsNodeBlocked(int nodeIndex)
        {
            if (nodeIndex < 0 || nodeIndex >= m_numberOfRows * m_numberOfColumns)
            {
                return true;
            }
            if (m_blockedNodesRead != m_blockedNodes)
            {
                m_blocked.Clear();
                if (m_blockedNodes != null)
                {
                    m_blocked.UnionWith(m_blockedNodes);
                }
                m_blockedNodesRead = m_blockedNodes;
            }
            return m_blocked.Contains(nodeIndex);
        }

        public Vector3 GetValidPathFloorPos(Vector3 position)
        {
            Vector3 origin = transform.position;
            // Kept a little inside the far edges, so that the point lies in a cell of the grid.
            float inset = m_cellSize * 0.001f;
            float x = Mathf.Clamp(position.x, origin.x, origin.x + m_numberOfColumns * m_cellSize - inset);
            float z = Mathf.Clamp(position.z, origin.z, origin.z + m_numberOfRows * m_cellSize - inset);
            return new Vector3(x, origin.y, z);
        }

        public Vector3 GetPathNodePos(int nodeIndex)
        {
            Vector3 origin = transform.position;
            int row = nodeIndex / m_numberOfColumns;
            int column = nodeIndex % m_numberOfColumns;
            return new Vector3(origin.x + (column + 0.5f) * m_cellSize, origin.y, origin.z + (row + 0.5f) * m_cellSize);
        }

        /// <summary>The eight cells around, less blocked ones and diagonals that would cut a blocked corner.</summary>
        public void GetNeighbours(int nodeIndex, List<int> neighbours)
        {
            int row = nodeIndex / m_numberOfColumns;
            int column = nodeIndex % m_numberOfColumns;
            for (int dRow = -1; dRow <= 1; ++dRow)
            {
                for (int dColumn = -1; dColumn <= 1; ++dColumn)
                {
                    if (dRow == 0 && dColumn == 0)
                    {
                        continue;
                    }
                    int r = row + dRow;
                    int c = column + dColumn;
                    if (r < 0 || r >= m_numberOfRows || c < 0 || c >= m_numberOfColumns || IsNodeBlocked(r * m_numberOfColumns + c))
                    {
                        continue;
                    }
                    if (dRow != 0 && dColumn != 0 && (IsNodeBlocked(row * m_numberOfColumns + c) || IsNodeBlocked(r * m_numberOfColumns + column)))
                    {
                        continue;
                    }
                    neighbours.Add(r * m_numberOfColumns + c);
                }
            }
        }
    }
}
