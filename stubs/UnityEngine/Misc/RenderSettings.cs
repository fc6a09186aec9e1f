// Stand-in for the Unity engine's RenderSettings, QualitySettings and AnisotropicFiltering.
namespace UnityEngine
{
    /// <summary>
    /// Settings are only stored here; unlike Unity, they change no rendering.
    /// </summary>
    public sealed class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public sealed class QualitySettings
    {
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
    }

    public enum AnisotropicFiltering
    {
        Disable = 0,
        Enable = 1,
        ForceEnable = 2
    }
}
