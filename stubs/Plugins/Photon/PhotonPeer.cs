// Stand-in for the Photon client library (third-party): the peer, a PhotonClient's connection to the lobby
// server. Operations go to the server at once; what the server sends back (operation results, events,
// status changes) waits in the peer's queue until the owning PhotonClient's Update takes it.
using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class PhotonPeer
    {
        internal enum MessageKind
        {
            Status,
            OperationResult,
            Event,
        }

        /// <summary>One thing the server sent to this peer.</summary>
        internal class Message
        {
            public MessageKind Kind;
            public StatusCode Status;
            public string Reason;
            public byte Code;
            public int ReturnCode;
            public Hashtable Values;
            public short InvocationId;
            /// <summary>Set on a join result (the actor number given) and on a leave result (0).</summary>
            public int? ActorNumber;
        }

        private readonly Queue<Message> m_incoming = new Queue<Message>();
        private short m_nextInvocationId;

        /// <summary>The server this peer is connected to, or null.</summary>
        internal LobbyServer Server;

        public int ActorNumber { get; private set; }

        internal bool Connect(string serverAddress)
        {
            if (Server != null)
            {
                return false;
            }
            return LobbyServer.Connect(this, serverAddress);
        }

        /// <summary>Joins (creating if need be) a room by name, e.g. a lobby, leaving the current room first.</summary>
        public bool OpJoin(string roomName)
        {
            if (Server == null)
            {
                return false;
            }
            Server.Join(this, NextInvocationId(), roomName, null, null, false);
            return true;
        }

        /// <summary>Joins (creating if need be) a game room listed in the given lobby, with this actor's properties.</summary>
        public bool OpJoinFromLobby(string roomName, string lobbyName, Hashtable actorProperties, bool broadcastActorProperties)
        {
            if (Server == null)
            {
                return false;
            }
            Server.Join(this, NextInvocationId(), roomName, lobbyName, actorProperties, broadcastActorProperties);
            return true;
        }

        /// <summary>Leaves the current room (the name is not needed: a peer is in one room at most).</summary>
        public bool OpLeave(string roomName)
        {
            if (Server == null)
            {
                return false;
            }
            Server.LeaveOperation(this, NextInvocationId());
            return true;
        }

        /// <summary>Asks for the properties of the actors in the room: of all (0) or of one actor.</summary>
        public bool OpGetProperties(byte actorNumber)
        {
            if (Server == null)
            {
                return false;
            }
            Server.GetProperties(this, NextInvocationId(), actorNumber);
            return true;
        }

        /// <summary>Leaves the room and the server; the Disconnect status follows.</summary>
        public void Disconnect()
        {
            if (Server != null)
            {
                Server.Disconnect(this);
            }
        }

        internal void Enqueue(Message message)
        {
            m_incoming.Enqueue(message);
        }

        /// <summary>The next message the server sent, or null.</summary>
        internal Message NextMessage()
        {
            if (m_incoming.Count == 0)
            {
                return null;
            }
            Message message = m_incoming.Dequeue();
            if (message.ActorNumber.HasValue)
            {
                ActorNumber = message.ActorNumber.Value;
            }
            else if (message.Kind == MessageKind.Status && message.Status != StatusCode.Connect)
            {
                ActorNumber = 0;
            }
            return message;
        }

        private short NextInvocationId()
        {
            return ++m_nextInvocationId;
        }
    }
}
