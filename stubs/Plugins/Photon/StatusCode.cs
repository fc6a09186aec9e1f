// Stand-in for the Photon client library (third-party): the connection statuses a PhotonClient is told of.
namespace ExitGames.Client.Photon
{
    public enum StatusCode
    {
        /// <summary>The connection to the server is made.</summary>
        Connect,
        /// <summary>The connection is closed (or could not be made).</summary>
        Disconnect,
        /// <summary>The server could not be reached; a Disconnect follows.</summary>
        ExceptionOnConnect,
    }
}
