using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Immediate-mode lobby screen whose layout follows the current client's LobbyState; in debug mode
/// it can also switch between several local clients.
/// </summary>
public class LobbyGui : MonoBehaviour 
{
    private const int MaxInput = 12;                                // max GUI input characters

    // reference to the protoype for this lobby's photon logic
    public LobbyPhotonClient m_LobbyPhotonClient;
    /// <summary>
    /// The first entry is the scene's client; debug Insert appends extra clients to the list.
    /// </summary>
    public List<LobbyPhotonClient> StagingClientList = new List<LobbyPhotonClient>();
    public GUIStyle HiglightStyle;                                      // a GUI style for marking local player

    private Vector2 UsernameScrollPosition = Vector2.zero;              // for player list scrolling
    private string InputLine = string.Empty;                            // the input for GUI

    public string UserNameInput = "my name";                       // the actual user name       
    public bool DebugInputEnabled = true;                               // enables debug input, instantiating players 

    string DebugHelptext = "This test can run multiple clients in \"debug mode\" (active). Use keys:\n" +
                            "Insert/Delete: add/remove users\n" +
                            "PageUp/PageDown: switch users";            // help text, only displayed if debug mode is active

    private void Awake()
    {
        // The client singleton may not exist yet in Awake, so it is fetched by a coroutine that
        // polls each frame.
        StartCoroutine(GetPhotonClient());
    }

    IEnumerator GetPhotonClient()
    {
        while (LobbyPhotonClient.Instance() == null)
        {
            yield return null;
        }

        m_LobbyPhotonClient = LobbyPhotonClient.Instance();
        if (!StagingClientList.Contains(m_LobbyPhotonClient))
        {
            StagingClientList.Insert(0, m_LobbyPhotonClient);
        }
    }

    private void Start()
    {
        // If the client is still null here, the coroutine adds it to the list once it is found.
        if (m_LobbyPhotonClient != null && !StagingClientList.Contains(m_LobbyPhotonClient))
        {
            StagingClientList.Add(m_LobbyPhotonClient);
        }
    }

    private void OnGUI()
    {
        if (m_LobbyPhotonClient == null)
        {
            return;
        }

        HandleDebugInput();

        // OnGUI runs several times a frame, so each state redraws its whole layout and reads input
        // events every pass.
        switch (m_LobbyPhotonClient.LobbyState)
        {
            case LobbyPhotonClient.LobbyStateOption.Offline:
                GUILayout.BeginArea(new Rect(Screen.width / 4, Screen.height / 3, Screen.width / 2, Screen.height / 2));
                GUILayout.Label("Lobby test", HiglightStyle);
                GUILayout.Label("Offline. ServerAddress: " + m_LobbyPhotonClient.ServerAddress, HiglightStyle);
                GUILayout.Label(m_LobbyPhotonClient.OfflineReason);

                // if button is pressed, try to connect
                if (GUILayout.Button("Connect"))
                {
                    m_LobbyPhotonClient.Connect();
                } 
                GUILayout.EndArea();
                break;

            case LobbyPhotonClient.LobbyStateOption.OutsideOfRooms:
                // define GUI elements
			    bool buttonLogin = false;
			
			    // region: choose a nickame and a room
			    GUILayout.BeginArea(new Rect(Screen.width / 3, Screen.height / 3, Screen.width / 3, Screen.height / 2));
			    GUILayout.Label("Lobby test", HiglightStyle);
			
			    GUILayout.Label("Enter a nickname:");
			    // TextField truncates input to MaxInput (12) characters.
			    UserNameInput = GUILayout.TextField(UserNameInput, LobbyGui.MaxInput);
			    buttonLogin = GUILayout.Button("Login");
			
			    if (DebugInputEnabled)
			    {
				    GUILayout.Label(this.DebugHelptext);
			    }
			
			    GUILayout.EndArea();
			
			    // login in to lobby
			    if (buttonLogin || Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Return)
			    {
				    // The lobby join is sent before the name is set; the name is only used later
				    // when a room is joined.
				    m_LobbyPhotonClient.JoinLobby("staging_lobby");
				    m_LobbyPhotonClient.UserName = UserNameInput;
				
				    // prepare input field for next part
				    InputLine = "my game";
			    }
                break;

            case LobbyPhotonClient.LobbyStateOption.InLobbyRoom:
                // Stays null unless a room button or Enter is used during this pass, so nothing is
                // joined by default.
                string roomName = null;     // set when joining a room

			    // area for joining selections
			    GUILayout.BeginArea(new Rect(Screen.width / 3, Screen.height / 3, Screen.width / 3, Screen.height / 2));
			    GUILayout.Label("Choose a game", HiglightStyle);
			    GUILayout.Label(m_LobbyPhotonClient.UserName + ", select a game, or enter game name.");
			
			    // display rooms
			    foreach (string existingRoomName in m_LobbyPhotonClient.RoomHashtable.Keys)
				{
				    // Shows each room with the value stored for it in RoomHashtable, e.g. "my game
				    // (3)".
				    string buttonLabel = string.Format("{0} ({1})", existingRoomName, m_LobbyPhotonClient.RoomHashtable[existingRoomName]);

				    if (GUILayout.Button(buttonLabel))
				    {
					    roomName = existingRoomName;
				    }
			    }
			
			    // input field + enter button
			    InputLine = GUILayout.TextField(InputLine, LobbyGui.MaxInput);
			    if (GUILayout.Button("Enter") || (Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Return))
			    {
				    roomName = InputLine;
			    }

			    GUILayout.EndArea();
			
			    // if a name was selected, issue room enter
			    if (!string.IsNullOrEmpty(roomName))
			    {
				    m_LobbyPhotonClient.JoinRoomFromLobby(roomName);
				    InputLine = string.Empty;
			    }
                break;

            case LobbyPhotonClient.LobbyStateOption.InStagingRoom:
                GUILayout.BeginArea(new Rect(Screen.width * 0.25f, 5, Screen.width * 0.5f, Screen.height - 5));

			    GUILayout.Box("Players");

                UsernameScrollPosition = GUILayout.BeginScrollView(UsernameScrollPosition);

			    // display all actors in this room (in no particular order)
			    if (m_LobbyPhotonClient.ActorNumbersInRoom != null)
			    {
				    foreach (int actorNumber in m_LobbyPhotonClient.ActorNumbersInRoom)
				    {
					    string playerName = m_LobbyPhotonClient.GetActorPropertyNameOf(actorNumber);

					    if (m_LobbyPhotonClient.ActorNumber == actorNumber)
					    {
						    GUILayout.Label(playerName, HiglightStyle);
					    }
					    else
					    {
						    GUILayout.Label(playerName);
					    }
				    }
			    }

                GUILayout.EndScrollView();
				
			    // GUI we show when we are in a room to start game
			    // "start game" button
			    if (GUILayout.Button(string.Format("Start game")) && PlayerInfoManager.Instance() != null && m_LobbyPhotonClient.ActorNumbersInRoom != null)
			    {
				    // The low 32 bits of the current tick count become the level seed; the cast
				    // truncates rather than throws.
				    int seed = (int)System.DateTime.Now.Ticks;
				    // The seed is stored on the local player's entry before the level scene loads.
				    PlayerInfoManager.Instance().m_players[PlayerInfoManager.Instance().GetLocalPlayerIndexInList()].SetSeed(seed);
				    Application.LoadLevel("LoadLevel");
			    }

			    if (GUILayout.Button(string.Format("Leave \"{0}\"", m_LobbyPhotonClient.RoomName)))
			    {
                    // Keeps the nickname in the input field so logging in again reuses it.
                    UserNameInput = m_LobbyPhotonClient.UserName;
				    m_LobbyPhotonClient.LeaveRoom();
			    }

			    GUILayout.EndArea();
                break;
        }
    }

    // debug input
    private void HandleDebugInput()
    {
        if (!DebugInputEnabled)
        {
            return;
        }

        // Only KeyDown is handled, so holding a key repeats per key event rather than once per
        // frame.
        if (Event.current.type == EventType.KeyDown)
        {
            int index;
            bool itemFound = true;

            switch (Event.current.keyCode)
            {
                case KeyCode.Insert:        // instantiate a new client for debugging
                {
                    LobbyPhotonClient newClient = (LobbyPhotonClient)gameObject.AddComponent(typeof(LobbyPhotonClient));
                    // prepare new client
                    newClient.ServerAddress = m_LobbyPhotonClient.ServerAddress;
                    StagingClientList.Add(newClient);
				    break;
                }
				
			    case KeyCode.Delete:        // remove a client from the game
                {
                    // The last remaining client is never removed, so the list always has a client
                    // to control.
                    if (StagingClientList.Count <= 1)
				    {
					    break;
				    }
				    // select a different actor to be controlled
				    index = StagingClientList.IndexOf(m_LobbyPhotonClient);
				
				    StagingClientList.Remove(m_LobbyPhotonClient);
				    m_LobbyPhotonClient.Disconnect();
				    Destroy(m_LobbyPhotonClient);
                    
                    // Control moves to the previous client, or to the new first entry when the
                    // removed one was first. For example, removing index 2 of 4 selects index 1.
                    if (index > 0)
				    {
					    index--;
				    }

				    m_LobbyPhotonClient = StagingClientList[index];
				    break;
                }
				
			    case KeyCode.PageUp:        // select previous player
                {
                    index = StagingClientList.IndexOf(m_LobbyPhotonClient);

				    if (index > 0)
				    {
					    m_LobbyPhotonClient = StagingClientList[index - 1];
				    }
				    break;
                }
				
			    case KeyCode.PageDown:      // select next player
                {
                    index = StagingClientList.IndexOf(m_LobbyPhotonClient);
				
				    if (index < StagingClientList.Count - 1)
				    {
					    m_LobbyPhotonClient = StagingClientList[index + 1];
				    }
				    break;
                }

                default:
				    itemFound = false;
				    break;
    	    }

    	    // The event is consumed only for handled keys, so other keys still reach the GUI.
    	    if (itemFound)
    	    {
    		    // display information about new character
    		    m_LobbyPhotonClient.DebugReturn("Now controlling ActorNumber: " + m_LobbyPhotonClient.ActorNumber);
    		    Event.current.Use();
            }
        }   
    }
}
