using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

/// <summary>
/// The lobby screen as players use it: LobbyGui over its LobbyPhotonClient, its buttons pressed and its
/// text field typed into through the GUI, OnGUI sent by the engine each frame.
/// </summary>
public class LobbyTests
{
    public LobbyTests()
    {
        Engine.Reset();
    }

    /// <summary>One player's lobby screen: the client, then the GUI that picks it up in Awake, as the scene holds them.</summary>
    private static LobbyPhotonClient MakeLobby(string name)
    {
        GameObject lobby = new GameObject("Lobby " + name);
        LobbyPhotonClient client = lobby.AddComponent<LobbyPhotonClient>();
        lobby.AddComponent<LobbyGui>();
        return client;
    }

    /// <summary>Presses a button (and types first, when given), then runs the frame that answers it and the next.</summary>
    private static void Press(string button, string typed = null)
    {
        if (typed != null)
        {
            GUIInput.Type(typed);
        }
        GUIInput.PressButton(button);
        Engine.Run(2);
    }

    [Fact]
    public void TwoPlayersLogInJoinAGameAndOneLeaves_ThroughTheLobbyScreen()
    {
        PlayerInfoManager players = new GameObject("PlayerInfoManager").AddComponent<PlayerInfoManager>();
        LobbyPhotonClient alice = MakeLobby("Alice");
        LobbyPhotonClient bob = MakeLobby("Bob");
        Engine.Step();

        // each press goes to the first screen that shows that button: Alice's, until she has moved on
        Press("Connect");
        Press("Connect");
        Press("Login", "Alice");
        Press("Enter", "Outpost");
        Press("Login", "Bob");

        Assert.Equal(LobbyPhotonClient.LobbyStateOption.InStagingRoom, alice.LobbyState);
        Assert.Equal(LobbyPhotonClient.LobbyStateOption.InLobbyRoom, bob.LobbyState);
        Assert.Equal("Bob", bob.UserName);

        Press("Outpost (1)");

        Assert.Equal(LobbyPhotonClient.LobbyStateOption.InStagingRoom, bob.LobbyState);
        Assert.Equal(new[] { alice.ActorNumber, bob.ActorNumber }, bob.ActorNumbersInRoom);
        Assert.Equal("Alice", bob.GetActorPropertyNameOf(alice.ActorNumber));
        Assert.Equal("Bob", alice.GetActorPropertyNameOf(bob.ActorNumber));
        int aliceActorNumber = alice.ActorNumber;

        Press("Leave \"Outpost\"");

        Assert.Equal(LobbyPhotonClient.LobbyStateOption.OutsideOfRooms, alice.LobbyState);
        Assert.Equal(new[] { bob.ActorNumber }, bob.ActorNumbersInRoom);
        Assert.False(players.IsActorNumberInList(aliceActorNumber));
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
