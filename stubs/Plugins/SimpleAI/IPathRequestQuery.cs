// Stand-in for the SimpleAI path-planning library (third-party): a path request handed back by the path
// manager, through which a found path is read.
using System.Collections.Generic;
using UnityEngine;

namespace SimpleAI.Navigation
{
    public interface IPathRequestQuery
    {
        /// <summary>
        /// Writes the found path as floor positions, from the first step after the start to the target:
        /// appended to the list when append is true, in place of its contents otherwise.
        /// </summary>
        void GetSolutionPath(IPathTerrain terrain, ref List<Vector3> path, bool append);
    }
}
