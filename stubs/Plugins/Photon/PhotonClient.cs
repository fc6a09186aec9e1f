// Stand-in for the Photon client library (third-party): PhotonClient, the MonoBehaviour a game's network
// client derives from. Its Peer sends operations to the lobby server (here the in-process LobbyServer);
// the answers, events and status changes are queued and handed to PeerStatusCallback, OperationResult and
// EventAction from this component's Update, one frame after they were sent at the earliest.
using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine;

public class PhotonClient : MonoBehaviour
{
    /// <summary>"host:port" of the lobby server; only this machine's (127.0.0.1 or localhost) answers.</summary>
    public string ServerAddress = "127.0.0.1:5055";

    /// <summary>Why the client went offline last, for display.</summary>
    public string OfflineReason = string.Empty;

    private PhotonPeer m_peer;

    /// <summary>The connection to the server, through which operations are sent.</summary>
    public PhotonPeer Peer
    {
        get
        {
            if (m_peer == null)
            {
                m_peer = new PhotonPeer();
            }
            return m_peer;
        }
    }

    /// <summary>This client's number in its current room (0 while in none).</summary>
    public int ActorNumber
    {
        get { return Peer.ActorNumber; }
    }

    /// <summary>Connects to ServerAddress; PeerStatusCallback tells the outcome.</summary>
    public void Connect()
    {
        Peer.Connect(ServerAddress);
    }

    public void DebugReturn(string debug)
    {
        Debug.Log(debug);
    }

    public virtual void PeerStatusCallback(StatusCode statusCode)
    {
        DebugReturn("PeerStatusCallback: " + statusCode);
    }

    public virtual void OperationResult(byte opCode, int returnCode, Hashtable returnValues, short invocID)
    {
        DebugReturn("OperationResult: " + opCode + " returned " + returnCode);
    }

    public virtual void EventAction(byte eventCode, Hashtable photonEvent)
    {
        DebugReturn("EventAction: " + eventCode);
    }

    /// <summary>Hands what the server sent since the last frame to the callbacks, in the order it came.</summary>
    protected void Update()
    {
        PhotonPeer.Message message;
        while (m_peer != null && (message = m_peer.NextMessage()) != null)
        {
            switch (message.Kind)
            {
                case PhotonPeer.MessageKind.Status:
                    if (message.Status != StatusCode.Connect)
                    {
                        OfflineReason = message.Reason;
                    }
                    PeerStatusCallback(message.Status);
                    break;
                case PhotonPeer.MessageKind.OperationResult:
                    OperationResult(message.Code, message.ReturnCode, message.Values, message.InvocationId);
                    break;
                case PhotonPeer.MessageKind.Event:
                    EventAction(message.Code, message.Values);
                    break;
            }
        }
    }

    /// <summary>A destroyed client leaves the server, so that the other actors of its room are told.</summary>
    protected void OnDestroy()
    {
        if (m_peer != null)
        {
            m_peer.Disconnect();
        }
    }
}
