/*
 * Shows and hides an in-game map overlay that also pauses game time and silences the audio mix
 * while it is open. Awake registers the single instance and hides the whole hierarchy. EnableMap
 * and DisableMap must be called in pairs, so that the pause request keyed by this object is
 * withdrawn and the mix is restored. IsShowing reads the active state that those two calls set.
 */
using UnityEngine;

public class InGameMap : MonoBehaviour
{
    private static InGameMap g_instance = null;

    public InGameMap()
    {
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    private void Awake()
    {
        g_instance = this;
        // Deactivating after the assignment leaves the static instance registered, so other code
        // can still reach EnableMap through Instance() while the map is hidden.
        GameObjectUtils.SetActiveRecursively(gameObject, false);
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public void EnableMap()
    {
        // A time scale of 0 stops game time; the request is keyed by this object, which lets
        // DisableMap withdraw exactly this request.
        TimeScaleController.Instance().AddPauseRequest(gameObject, 0.0f);
        GameObjectUtils.SetActiveRecursively(gameObject, true);
        AudioManager.Instance().SetMix(0.0f);
        GetComponent<InGameMapIcons>().enabled = true;
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public void DisableMap()
    {
        TimeScaleController.Instance().RemovePauseRequest(gameObject);
        GameObjectUtils.SetActiveRecursively(gameObject, false);
        AudioManager.Instance().RestoreMix();
        GetComponent<InGameMapIcons>().enabled = false;
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public bool IsShowing()
    {
        // activeInHierarchy is also false when a parent object is inactive, even after EnableMap.
        return gameObject.activeInHierarchy;
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public static InGameMap Instance()
    {
        return g_instance;
    }
}
