/*
 * Drives the path-finding and lobby components through the game's own classes one frame at a time
 * with Engine.Step and Engine.Run. The constructor calls Engine.Reset, so each test starts from a
 * cleared scene. The path tests build a grid path manager with a wall down column 5. They then
 * make requests whose success or failure arrives through callbacks on a later frame. The lobby
 * tests take clients through connecting and joining the lobby, then join, list and leave a room
 * while a PlayerInfoManager follows the actors in it.
 */
using System.Collections.Generic;
using SimpleAI.Navigation;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

/// <summary>
/// The jobs the game hands to the third-party plug-ins' stand-ins, run through the game's own classes:
/// path requests through SimplePathRequester over a scene's path manager, and the lobby through
/// LobbyPhotonClient as LobbyGui drives it.
/// </summary>
public class PluginJobsTests
{
    private const int Size = 10;

    public PluginJobsTests()
    {
        // xUnit makes a new instance for each test, so this reset runs before every test.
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
        // Blocked indices are laid out as row * Size + column, the layout Wall builds and the gap
        // assertion checks.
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
            // Example: openRow 9 blocks cells 5, 15, ..., 85 and leaves 95 (row 9) as the only
            // open cell of column 5. openRow 10 closes the column completely.
            wall.Add(row * Size + 5);
        }
        return wall;
    }

    private static SimplePathRequester MakeRequester()
    {
        SimplePathRequester requester = new GameObject("Droid").AddComponent<SimplePathRequester>();
        // One frame passes before any request is made to the requester.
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

        // The success callback fills a new list from the query. Both callbacks write locals that
        // the assertions then read.
        bool requested = requester.RequestPath(new Vector3(1.5f, 0.0f, 1.5f), target,
            (terrain, query) => { path = new List<Vector3>(); query.GetSolutionPath(terrain, ref path, true); },
            () => failed = true);

        Assert.True(requested);
        Assert.True(requester.IsRequestActive());
        // RequestPath itself gives no answer; the callback waits for the next frame.
        Assert.Null(path);

        Engine.Step();

        Assert.False(failed);
        Assert.NotNull(path);
        Assert.Equal(target, path[path.Count - 1]);
        // The path must cross column 5 at index (Size - 1) * Size + 5 = 95, the one cell Wall(Size
        // - 1) leaves open.
        Assert.Contains(path, p => grid.GetPathNodeIndex(p) == (Size - 1) * Size + 5);
        Assert.DoesNotContain(path, p => grid.IsNodeBlocked(grid.GetPathNodeIndex(p)));
        for (int i = 1; i < path.Count; ++i)
        {
            // A limit of 1.5 allows a diagonal step (about 1.41) but not a jump across two cells.
            Assert.True((path[i] - path[i - 1]).magnitude < 1.5f, "path steps are one cell at most");
        }

        // The request reads as finished only one frame after its callback ran.
        Engine.Step();

        Assert.False(requester.IsRequestActive());
    }

    [Fact]
    public void PathRequest_WithNoPath_CallsTheFailureCallback()
    {
        // Wall(Size) blocks all ten cells of column 5, which splits the grid so no path exists.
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
        // Three frames give the request more time than the one frame an answer needs in the first
        // test.
        Engine.Run(3);

        Assert.False(answered);
        Assert.False(requester.IsRequestActive());
    }

    /// <summary>A lobby client on its own object, connected and in the staging lobby, as LobbyGui's login leaves it.</summary>
    private static LobbyPhotonClient MakeLobbyClient(string userName)
    {
        LobbyPhotonClient client = new GameObject("Lobby " + userName).AddComponent<LobbyPhotonClient>();
        client.Connect();
        // Each state is checked only after a frame, because Connect and JoinLobby take effect on
        // the next step.
        Engine.Step();
        Assert.Equal(LobbyPhotonClient.LobbyStateOption.OutsideOfRooms, client.LobbyState);
        client.JoinLobby("staging_lobby");
        // The name is set after JoinLobby but before the frame that completes it.
        client.UserName = userName;
        Engine.Step();
        Assert.Equal(LobbyPhotonClient.LobbyStateOption.InLobbyRoom, client.LobbyState);
        return client;
    }

    [Fact]
    public void Lobby_PlayersJoinAndLeaveAStagingRoom()
    {
        PlayerInfoManager players = new GameObject("PlayerInfoManager").AddComponent<PlayerInfoManager>();
        LobbyPhotonClient alice = MakeLobbyClient("Alice");
        alice.JoinRoomFromLobby("my game");
        // Joining the room is given two frames before its state is checked.
        Engine.Run(2);

        Assert.Equal(LobbyPhotonClient.LobbyStateOption.InStagingRoom, alice.LobbyState);
        Assert.Equal(new[] { alice.ActorNumber }, alice.ActorNumbersInRoom);

        LobbyPhotonClient bob = MakeLobbyClient("Bob");
        // The second client's lobby view lists the room with the value 1 while only the first
        // client is in it.
        Assert.Equal(1, (int)bob.RoomHashtable["my game"]);
        bob.JoinRoomFromLobby("my game");
        Engine.Run(2);

        Assert.NotEqual(alice.ActorNumber, bob.ActorNumber);
        Assert.Equal(new[] { alice.ActorNumber, bob.ActorNumber }, alice.ActorNumbersInRoom);
        Assert.Equal("Bob", alice.GetActorPropertyNameOf(bob.ActorNumber));
        Assert.Equal("Alice", bob.GetActorPropertyNameOf(alice.ActorNumber));
        int bobActorNumber = bob.ActorNumber;
        // The player manager learns of the join without being handed either client.
        Assert.True(players.IsActorNumberInList(bobActorNumber));

        bob.LeaveRoom();
        Engine.Step();

        Assert.Equal(new[] { alice.ActorNumber }, alice.ActorNumbersInRoom);
        // The leaver's actor number was saved before LeaveRoom, so this check does not read the
        // client after it left.
        Assert.False(players.IsActorNumberInList(bobActorNumber));
    }

    [Fact]
    public void Lobby_ServerOffThisMachine_StaysOfflineWithTheReason()
    {
        LobbyPhotonClient client = new GameObject("Lobby").AddComponent<LobbyPhotonClient>();
        client.ServerAddress = "lobby.example.com:5055";
        client.Connect();
        // After one frame, a client given a server off this machine is Offline, and the reason
        // names the host it was given.
        Engine.Step();

        Assert.Equal(LobbyPhotonClient.LobbyStateOption.Offline, client.LobbyState);
        Assert.Contains("lobby.example.com", client.OfflineReason);
    }
}
