// Stand-in for the game's Photon lobby server (a server, not rebuilt): a small in-process server, one for
// each loopback address a client connects to. It answers connect, join (the actor number given and the
// actors in the room), get-properties and leave, and tells the actors of a room when one joins (all of
// them, the joiner too, which learns the room's actor list so) or leaves (the others). Game rooms joined
// from a lobby are listed to the actors in that lobby with their actor count.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace ExitGames.Client.Photon
{
    internal class LobbyServer
    {
        // operation, event and parameter codes of the lobby protocol
        private const byte OpCodeJoin = 90;
        private const byte OpCodeLeave = 91;
        private const byte OpCodeGetProperties = 94;
        private const byte EventCodeJoin = 90;
        private const byte EventCodeLeave = 91;
        private const byte EventCodePropertiesChanged = 1;
        private const byte ParameterActorNr = 9;
        private const byte ParameterActorList = 11;
        private const byte ParameterProperties = 14;
        private const byte ParameterRoomProperties = 42;
        private const int ReturnOk = 0;
        private const int ReturnNotInRoom = -1;

        private class Room
        {
            public string Name;
            /// <summary>The lobby that lists this room, or null for a room joined by name (a lobby itself).</summary>
            public string LobbyName;
            public int NextActorNumber = 1;
            public readonly SortedDictionary<int, PhotonPeer> Actors = new SortedDictionary<int, PhotonPeer>();
            public readonly Dictionary<int, Hashtable> Properties = new Dictionary<int, Hashtable>();
        }

        /// <summary>
        /// Servers live in this process, one for each distinct address string, and are never
        /// removed from this table; the real Photon server runs as a separate process that clients
        /// reach over the network.
        /// </summary>
        private static readonly Dictionary<string, LobbyServer> g_servers = new Dictionary<string, LobbyServer>();

        private readonly Dictionary<string, Room> m_rooms = new Dictionary<string, Room>();
        private readonly Dictionary<PhotonPeer, Room> m_roomOf = new Dictionary<PhotonPeer, Room>();
        private readonly Dictionary<PhotonPeer, int> m_actorOf = new Dictionary<PhotonPeer, int>();

        /// <summary>Connects the peer to the server at "host:port" when the host is this machine.</summary>
        public static bool Connect(PhotonPeer peer, string serverAddress)
        {
            // Only loopback addresses are served, so any other host fails at once with
            // ExceptionOnConnect and then Disconnect; the real Photon client connects to remote
            // servers as well.
            if (!IsLoopback(serverAddress))
            {
                string reason = "Cannot reach " + serverAddress + ": only this machine (127.0.0.1) is reachable.";
                peer.Enqueue(new PhotonPeer.Message { Kind = PhotonPeer.MessageKind.Status, Status = StatusCode.ExceptionOnConnect, Reason = reason });
                peer.Enqueue(new PhotonPeer.Message { Kind = PhotonPeer.MessageKind.Status, Status = StatusCode.Disconnect, Reason = reason });
                return false;
            }

            LobbyServer server;
            if (!g_servers.TryGetValue(serverAddress, out server))
            {
                server = new LobbyServer();
                g_servers[serverAddress] = server;
            }
            peer.Server = server;
            peer.Enqueue(new PhotonPeer.Message { Kind = PhotonPeer.MessageKind.Status, Status = StatusCode.Connect });
            return true;
        }

        public void Disconnect(PhotonPeer peer)
        {
            Leave(peer);
            peer.Server = null;
            peer.Enqueue(new PhotonPeer.Message { Kind = PhotonPeer.MessageKind.Status, Status = StatusCode.Disconnect, Reason = "Disconnected by the client." });
        }

        public void Join(PhotonPeer peer, short invocationId, string roomName, string lobbyName, Hashtable actorProperties, bool broadcastActorProperties)
        {
            Leave(peer);

            Room room;
            if (!m_rooms.TryGetValue(roomName, out room))
            {
                room = new Room { Name = roomName, LobbyName = lobbyName };
                m_rooms[roomName] = room;
            }

            int actorNumber = room.NextActorNumber++;
            room.Actors[actorNumber] = peer;
            if (actorProperties != null)
            {
                room.Properties[actorNumber] = new Hashtable(actorProperties);
            }
            m_roomOf[peer] = room;
            m_actorOf[peer] = actorNumber;

            Hashtable result = new Hashtable();
            result[ParameterActorNr] = actorNumber;
            result[ParameterActorList] = room.Actors.Keys.ToArray();
            peer.Enqueue(new PhotonPeer.Message { Kind = PhotonPeer.MessageKind.OperationResult, Code = OpCodeJoin, ReturnCode = ReturnOk, Values = result, InvocationId = invocationId, ActorNumber = actorNumber });

            foreach (PhotonPeer actor in room.Actors.Values)
            {
                Hashtable joinEvent = new Hashtable();
                joinEvent[ParameterActorNr] = actorNumber;
                joinEvent[ParameterActorList] = room.Actors.Keys.ToArray();
                if (broadcastActorProperties && actorProperties != null)
                {
                    joinEvent[ParameterProperties] = new Hashtable(actorProperties);
                }
                SendEvent(actor, EventCodeJoin, joinEvent);
            }

            if (room.LobbyName != null)
            {
                ListRoomInLobby(room);
            }
            else
            {
                // A lobby's newcomer is told of the game rooms listed in it so far.
                Hashtable listed = new Hashtable();
                foreach (Room gameRoom in m_rooms.Values.Where(r => r.LobbyName == room.Name))
                {
                    listed[gameRoom.Name] = gameRoom.Actors.Count;
                }
                if (listed.Count > 0)
                {
                    Hashtable roomList = new Hashtable();
                    roomList[ParameterRoomProperties] = listed;
                    SendEvent(peer, EventCodePropertiesChanged, roomList);
                }
            }
        }

        public void LeaveOperation(PhotonPeer peer, short invocationId)
        {
            int returnCode = m_roomOf.ContainsKey(peer) ? ReturnOk : ReturnNotInRoom;
            Leave(peer);
            peer.Enqueue(new PhotonPeer.Message { Kind = PhotonPeer.MessageKind.OperationResult, Code = OpCodeLeave, ReturnCode = returnCode, Values = new Hashtable(), InvocationId = invocationId, ActorNumber = 0 });
        }

        public void GetProperties(PhotonPeer peer, short invocationId, byte actorNumber)
        {
            Room room;
            Hashtable result = new Hashtable();
            int returnCode = ReturnNotInRoom;
            if (m_roomOf.TryGetValue(peer, out room))
            {
                returnCode = ReturnOk;
                Hashtable properties = new Hashtable();
                foreach (KeyValuePair<int, Hashtable> entry in room.Properties)
                {
                    if (actorNumber == 0 || entry.Key == actorNumber)
                    {
                        properties[entry.Key] = new Hashtable(entry.Value);
                    }
                }
                result[ParameterProperties] = properties;
            }
            peer.Enqueue(new PhotonPeer.Message { Kind = PhotonPeer.MessageKind.OperationResult, Code = OpCodeGetProperties, ReturnCode = returnCode, Values = result, InvocationId = invocationId });
        }

        /// <summary>Takes the peer out of its room, telling the actors left there.</summary>
        private void Leave(PhotonPeer peer)
        {
            Room room;
            if (!m_roomOf.TryGetValue(peer, out room))
            {
                return;
            }

            int actorNumber = m_actorOf[peer];
            m_roomOf.Remove(peer);
            m_actorOf.Remove(peer);
            room.Actors.Remove(actorNumber);
            room.Properties.Remove(actorNumber);

            foreach (PhotonPeer actor in room.Actors.Values)
            {
                Hashtable leaveEvent = new Hashtable();
                leaveEvent[ParameterActorNr] = actorNumber;
                leaveEvent[ParameterActorList] = room.Actors.Keys.ToArray();
                SendEvent(actor, EventCodeLeave, leaveEvent);
            }

            if (room.LobbyName != null)
            {
                ListRoomInLobby(room);
            }
            if (room.Actors.Count == 0)
            {
                m_rooms.Remove(room.Name);
            }
        }

        /// <summary>Tells the actors in a game room's lobby how many actors the room has now.</summary>
        private void ListRoomInLobby(Room room)
        {
            Room lobby;
            if (!m_rooms.TryGetValue(room.LobbyName, out lobby))
            {
                return;
            }
            foreach (PhotonPeer actor in lobby.Actors.Values)
            {
                Hashtable listed = new Hashtable();
                listed[room.Name] = room.Actors.Count;
                Hashtable roomList = new Hashtable();
                roomList[ParameterRoomProperties] = listed;
                SendEvent(actor, EventCodePropertiesChanged, roomList);
            }
        }

        private static void SendEvent(PhotonPeer peer, byte eventCode, Hashtable values)
        {
            peer.Enqueue(new PhotonPeer.Message { Kind = PhotonPeer.MessageKind.Event, Code = eventCode, Values = values });
        }

        private static bool IsLoopback(string serverAddress)
        {
            if (string.IsNullOrEmpty(serverAddress))
            {
                return false;
            }
            string host = serverAddress;
            if (host.StartsWith("[") && host.IndexOf(']') > 0)
            {
                host = host.Substring(1, host.IndexOf(']') - 1);
            }
            else if (host.IndexOf(':') > 0 && host.IndexOf(':') == host.LastIndexOf(':'))
            {
                host = host.Substring(0, host.IndexOf(':'));
            }
            // No name lookup is done: "localhost" is the only host name accepted, and anything
            // else must parse as a loopback IP address, whereas the real client resolves host
            // names.
            if (host == "localhost")
            {
                return true;
            }
            IPAddress address;
            return IPAddress.TryParse(host, out address) && IPAddress.IsLoopback(address);
        }
    }
}
