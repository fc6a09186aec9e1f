// Stand-in for the SimpleAI path-planning library (third-party): what asks for paths and is told the outcome.
namespace SimpleAI.Navigation
{
    public interface IPathAgent
    {
        /// <summary>A path was found; the request holds it.</summary>
        void OnPathAgentRequestSucceeded(IPathRequestQuery request);

        /// <summary>No path exists for the request.</summary>
        void OnPathAgentRequestFailed();
    }

    public delegate void OnPathAgentRequestSucceededCallback(IPathTerrain terrain, IPathRequestQuery request);

    public delegate void OnPathAgentRequestFailedCallback();
}
