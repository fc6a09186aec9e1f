using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Photon client that drives lobby and room state from server status, operation results and events,
/// and keeps player names in the player manager.
/// </summary>
public class LobbyPhotonClient : PhotonClient 
{
	// operation, event and parameter codes used by this client
	private const byte OpCodeJoin = 90;
	private const byte OpCodeGetProperties = 94;
	private const byte EventCodeJoin = 90;
	private const byte EventCodeLeave = 91;
	private const byte EventCodePropertiesChanged = 1;
	private const byte EventCodeSetProperties = 2;
	private const byte ParameterActorNr = 9;
	private const byte ParameterActorList = 11;
	private const byte ParameterProperties = 14;
	private const byte ParameterRoomProperties = 42;

	// all custom hashtable codes there might be
	public enum LobbyActorProperties : byte
	{
		/// <summary>
		/// Custom actor-property key that carries the player's name.
		/// </summary>
		Name = (byte) 110,
	}
	
	/// <summary>
	/// Name of the current room or name of room the user wants to join.
	/// </summary>
	public string RoomName;
	/// <summary>
	/// The name of the lobby.
	/// </summary>
	public string LobbyName;
	
	/// <summary>
	/// The state of this client. Note: in this class only used to react to different statuses. 
	/// </summary>
	public enum LobbyStateOption : byte
	{
		Offline,
		OutsideOfRooms,
		JoiningLobbyRoom,
		InLobbyRoom,
		JoiningStagingRoom,
		InStagingRoom,
	}

	/// <summary>
	/// The last instance to run Awake becomes the global instance; debug clients added later
	/// replace it.
	/// </summary>
	static LobbyPhotonClient g_instance = null;
	public static LobbyPhotonClient Instance()
	{
		return g_instance;
	}
	
    void Awake()
	{
		g_instance = this;
	}

	public LobbyStateOption LobbyState;
	
	// anything for lobby:
	public string UserName = string.Empty;
	
	// Hashtable of RoomInfos
	public Hashtable RoomHashtable = new Hashtable();
	
	// Hashtable with all actor names for a client
	public Hashtable ActorProperties = new Hashtable();
	
	// all players currently in the room - only updated when non-debug
	public int[] ActorNumbersInRoom = new int[0];
	
	// overriden status handler
    public override void PeerStatusCallback(ExitGames.Client.Photon.StatusCode statusCode)
    {
    	// first call the base class implementation for a logging call, then overwrite reactions
    	base.PeerStatusCallback(statusCode);
    	
        switch (statusCode)
        {
            case ExitGames.Client.Photon.StatusCode.Connect:
                this.LobbyState = LobbyStateOption.OutsideOfRooms;
                break;
            case ExitGames.Client.Photon.StatusCode.Disconnect:
                this.LobbyState = LobbyStateOption.Offline;
                break;
            default:
                this.DebugReturn("StatusCode not handled: " + statusCode);
                break;
        }
    }
	
	// react to an operation result. This is essential for starting/joining games and can be used for status info.
	public override void OperationResult(byte opCode, int returnCode, Hashtable returnValues, short invocID)
	{
		// first call the base class implementation for a logging call, then overwrite reactions
		base.OperationResult(opCode, returnCode, returnValues, invocID);
		
		// opcodes used are fixed by Photon. You can find the opCode for each operation in the Photon Client SDK.
		switch (opCode)
		{
			// One join result serves both lobby and staging-room joins; the state set before the
			// request decides which one it was.
			case OpCodeJoin:
				
                
                // change status when join succeded
			    // A refused join goes back to where the join was asked for.
			    if (returnCode != 0)
			    {
				    if (LobbyState == LobbyStateOption.JoiningStagingRoom)
				    {
					    LobbyState = LobbyStateOption.InLobbyRoom;
				    }
				    else if (LobbyState == LobbyStateOption.JoiningLobbyRoom)
				    {
					    LobbyState = LobbyStateOption.OutsideOfRooms;
				    }
				    break;
			    }
			    if (LobbyState == LobbyStateOption.JoiningStagingRoom)
			    {
				    // even to get a list of actors in this room, at least the player names, we have to update the properties here
				    Peer.OpGetProperties((byte)0);  // 0 returns the properties of a game = it's actors (when you get properties of an actor, again yu get list of actors but without hashtable)
				    LobbyState = LobbyStateOption.InStagingRoom;
			    }
			    else if (LobbyState == LobbyStateOption.JoiningLobbyRoom)
			    {
				    // we dont need any player list in lobby, just wait for new games
				    LobbyState = LobbyStateOption.InLobbyRoom;
			    }
			
			    break;
			
			// GetProperties returns a list of actors - we can ignore base.ActorProperties then
			case OpCodeGetProperties:
			
				Hashtable actorProperties = returnValues[ParameterProperties] as Hashtable;
				// Replaces the whole property table; if the key is missing, ActorProperties
				// becomes an empty table and name lookups return the unknown label.
				this.ActorProperties = actorProperties ?? new Hashtable();
				
				// update local player's actor numbers
				foreach (int actorNumber in this.ActorNumbersInRoom)
				{
				    // Updates the names only of players already in the manager; unknown actors are
				    // skipped.
				    foreach (PlayerInfo playerInfo in PlayerInfoManager.Instance().m_players)
				    {
				        if (actorNumber == playerInfo.m_actorNumber)
				        {
					        playerInfo.m_name = GetActorPropertyNameOf(actorNumber);
					        break;
				        }
				    }
				}
				
				break;
		}
	}
	
	// react to an event by the server. useful when custom event-codes and info is sent in a room.
	public override void EventAction(byte eventCode, Hashtable photonEvent)
	{
		// first call the base class implementation for a logging call, then overwrite reactions
		base.EventAction(eventCode, photonEvent);
		
		// Stays 0 when the event carries no actor number.
		int actNr = 0; // if this is non-0 it defines the actor who "does" an event. e.g.: join, leave and property set/remove are such cases.
		if (photonEvent.ContainsKey(ParameterActorNr))
		{
			actNr = (int) photonEvent[ParameterActorNr];
		}
		
		switch (eventCode)
		{
			// events:
		    case EventCodeJoin:
			    // The server sends the full actor list on each join, so the array is replaced
			    // rather than merged.
			    ActorNumbersInRoom = (int[]) photonEvent[ParameterActorList];

			    // extract properties of joined actor
			    Hashtable joinedPlayerProperties = photonEvent[ParameterProperties] as Hashtable;

			    // if property exists, store it
			    if (joinedPlayerProperties != null)
			    {
				    this.ActorProperties[actNr] = joinedPlayerProperties;
			    }
				
			    // after a join, add player to player list
			    foreach (int actorNumber in ActorNumbersInRoom)
			    {
				    // Creates each actor at most once, keyed by actor number, so repeated join
				    // events make no duplicate players.
				    if (!PlayerInfoManager.Instance().IsActorNumberInList(actorNumber))
				    {
					    bool localPlayer = (actorNumber == ActorNumber);
					    PlayerInfoManager.Instance().CreatePlayer(GetActorPropertyNameOf(actorNumber), actorNumber, localPlayer);
				    }
			    }

			    break;
			
			// on leave, just remove people from list handling player disconnect, and add new actors to list
		    case EventCodeLeave:
			
			    // an actor left the game. update our list
			    ActorNumbersInRoom = (int[]) photonEvent[ParameterActorList];
				
			    // remove local actor properties if possible
			    if (ActorProperties.ContainsKey(actNr))
			    {
				    // remove player's actor number and destroy all remote actions related
				    this.ActorProperties.Remove(actNr);
				    PlayerInfoManager.Instance().PlayerDisconnected(actNr);
			    }
			    break;
			
			// updating room list
		    case EventCodePropertiesChanged:
		    case EventCodeSetProperties:
			
			    // get the room property hashtable
			    Hashtable roomProperties = (Hashtable) photonEvent[ParameterRoomProperties];
			
			    // got through all properties and set value accordingly
			    foreach (string key in roomProperties.Keys)
			    {
				    // Merges into the room list: keys are added or overwritten and never removed
				    // here.
				    RoomHashtable[key] = roomProperties[key];
			    }
				
			    break;
		}
	}
	
	// method for joining a room/game using its properties
	public void JoinRoomFromLobby(string roomName)
	{
		RoomName = roomName;
		// switch state
		LobbyState = LobbyStateOption.JoiningStagingRoom;
		
		// on opJoin, your actor properties will be set to the custom set there.
		ActorProperties = new Hashtable();
		
		Hashtable localPlayerProperties = new Hashtable() { {(byte) LobbyActorProperties.Name, this.UserName} };
		
		// use the Photon Client to join the game (only transfer your actor's properties)
		Peer.OpJoinFromLobby(RoomName, LobbyName, localPlayerProperties, true);
	}
	

	// request to join specific room on server
	public void JoinLobby(string lobbyName)
	{
		this.LobbyName = lobbyName;
		// The lobby is joined as a room, so its name is also the current room name.
		this.RoomName = lobbyName;
		
		LobbyState = LobbyStateOption.JoiningLobbyRoom;
		
		RoomHashtable = new Hashtable();
		
		Peer.OpJoin(lobbyName);
	}
	
	// ask server to leave current room
	public void LeaveRoom()
	{
		Peer.OpLeave(string.Empty);
		
		// The state changes at once, without waiting for the server to confirm.
		LobbyState = LobbyStateOption.OutsideOfRooms;
	}
	
	// ask photon server to disconnect
	public void Disconnect()
	{
		base.Peer.Disconnect();
	}
	
	public string GetActorPropertyNameOf(int actorNr)
	{
		if (this.ActorProperties == null)
		{
			// Returns a readable placeholder instead of throwing, because the public table may be
			// set to null.
			return "ActorProperties == null";
		}
		
		// actornumber will give me a hashtable 
		Hashtable playerProperties = this.ActorProperties[actorNr] as Hashtable;
		
		if (playerProperties != null)
		{
			string fullName = playerProperties[(byte) LobbyActorProperties.Name] as string;
			
			if (!string.IsNullOrEmpty(fullName))
			{
				return fullName;
			}
		}
		
		// Fallback label, e.g. "7 unknown", when no name has been stored.
		return string.Format("{0} unknown", actorNr);
	}
	
	//Ouput
	private string IntArrayToString(int[] returnValue)
	{
		if (returnValue == null)
		{
			return "[] = null";
		}
		
		string txt = string.Empty;
		for (int i=0; i<returnValue.Length; i++)
		{
			// Each value is prefixed with ", ", so [1,2] gives ", 1, 2".
			txt = string.Format("{0}, {1}", txt ,returnValue[i]);
		}
		
		return txt;
	}
}
