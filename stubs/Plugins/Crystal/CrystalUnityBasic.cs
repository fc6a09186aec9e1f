// Stand-in for the Crystal social-network plug-in (third-party): no Crystal service here; asking for its
// user interface records which one was asked for and logs it.
using UnityEngine;

public class CrystalUnityBasic
{
    public enum ActivateUiType
    {
        StandardUi,
    }

    private static CrystalUnityBasic g_instance;

    public static CrystalUnityBasic Instance
    {
        get
        {
            if (g_instance == null)
            {
                g_instance = new CrystalUnityBasic();
            }
            return g_instance;
        }
    }

    /// <summary>The user interface last asked for, or null.</summary>
    public ActivateUiType? ActiveUi { get; private set; }

    public void ActivateUi(ActivateUiType type)
    {
        ActiveUi = type;
        Debug.Log("Crystal: " + type + " asked for; no Crystal service here.");
    }
}
