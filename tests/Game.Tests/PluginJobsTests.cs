using System.Collections.Generic;
using SimpleAI.Navigation;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs the game hands to the third-party plug-ins' stand-ins, run through the game's own classes:
/// path requests through SimplePathRequester over a scene's path manager.
/// </summary>
public class PluginJobsTests
{
    private const int Size = 10;

    public PluginJobsTests()
    {
        Engine.Reset();
    }

    /// <summary>A scene's path manager over a 10 x 10 grid of 1-unit cells from the origin.</summary>
    private static PathGridComponent MakePathManager(List<int> blockedNodes)
    {
        GameObject managerObject = new GameObject("PathManager");
        PathGridComponent grid = managerObject.AddComponent<PathGridComponent>();
        grid.m_numberOfRows = Size;
        grid.m_numberOfColumns = Size;
        grid.m_cellSize = 1.0f;
        grid.m_blockedNodes = blockedNodes.ToArray();
        PathManagerComponent manager = managerObject.AddComponent<PathManagerComponent>();
        manager.m_pathTerrainComponent = grid;
        return grid;
    }

    /// <summary>Column 5 blocked from row 0 up to, not including, openRow (Size: no gap).</summary>
    private static List<int> Wall(int openRow)
    {
        List<int> wall = new List<int>();
        for (int row = 0; row < openRow; ++row)
        {
            wall.Add(row * Size + 5);
        }
        return wall;
    }

    private static SimplePathRequester MakeRequester()
    {
        SimplePathRequester requester = new GameObject("Droid").AddComponent<SimplePathRequester>();
        Engine.Step();
        return requester;
    }

    [Fact]
    public void PathRequest_IsAnsweredNextFrameWithPathThroughTheGap()
    {
        PathGridComponent grid = MakePathManager(Wall(Size - 1));
        SimplePathRequester requester = MakeRequester();
        Vector3 target = new Vector3(8.5f, 0.0f, 1.5f);
        List<Vector3> path = null;
        bool failed = false;

        bool requested = requester.RequestPath(new Vector3(1.5f, 0.0f, 1.5f), target,
            (terrain, query) => { path = new List<Vector3>(); query.GetSolutionPath(terrain, ref path, true); },
            () => failed = true);

        Assert.True(requested);
        Assert.True(requester.IsRequestActive());
        Assert.Null(path);

        Engine.Step();

        Assert.False(failed);
        Assert.NotNull(path);
        Assert.Equal(target, path[path.Count - 1]);
        Assert.Contains(path, p => grid.GetPathNodeIndex(p) == (Size - 1) * Size + 5);
        Assert.DoesNotContain(path, p => grid.IsNodeBlocked(grid.GetPathNodeIndex(p)));
        for (int i = 1; i < path.Count; ++i)
        {
            Assert.True(Vector3.Distance(path[i - 1], path[i]) < 1.5f, "path steps are one cell at most");
        }

        Engine.Step();

        Assert.False(requester.IsRequestActive());
    }

    [Fact]
    public void PathRequest_WithNoPath_CallsTheFailureCallback()
    {
        MakePathManager(Wall(Size));
        SimplePathRequester requester = MakeRequester();
        bool succeeded = false;
        bool failed = false;

        requester.RequestPath(new Vector3(1.5f, 0.0f, 1.5f), new Vector3(8.5f, 0.0f, 1.5f),
            (terrain, query) => succeeded = true,
            () => failed = true);
        Engine.Step();

        Assert.True(failed);
        Assert.False(succeeded);
        Assert.False(requester.IsRequestActive());
    }

    [Fact]
    public void PathRequest_CancelledBeforeTheAnswer_IsNeverAnswered()
    {
        MakePathManager(Wall(Size - 1));
        SimplePathRequester requester = MakeRequester();
        bool answered = false;

        requester.RequestPath(new Vector3(1.5f, 0.0f, 1.5f), new Vector3(8.5f, 0.0f, 1.5f),
            (terrain, query) => answered = true,
            () => answered = true);
        requester.CancelActiveRequest();
        Engine.Run(3);

        Assert.False(answered);
        Assert.False(requester.IsRequestActive());
    }
}
