// Stand-in for the SimpleAI path-planning library (third-party): the terrain a path is planned over, a
// set of nodes (cells) that are free or blocked, with their positions and neighbours.
using System.Collections.Generic;
using UnityEngine;

namespace SimpleAI.Navigation
{
    public interface IPathTerrain
    {
        /// <summary>The index of the node under a position, or -1 when the position is off the terrain.</summary>
        int GetPathNodeIndex(Vector3 position);

        /// <summary>True when the node cannot be walked on (an index off the terrain counts as blocked).</summary>
        bool IsNodeBlocked(int nodeIndex);

        /// <summary>The nearest point on the terrain's floor to a position.</summary>
        Vector3 GetValidPathFloorPos(Vector3 position);

        /// <summary>The centre of a node on the floor.</summary>
        Vector3 GetPathNodePos(int nodeIndex);

        /// <summary>Adds the nodes that can be walked to in one step from a node.</summary>
        void GetNeighbours(int nodeIndex, List<int> neighbours);
    }
}
