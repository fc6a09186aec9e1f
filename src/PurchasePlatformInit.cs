/*
 * Adds the Android purchase controller on Awake when no controller instance exists.
 */
using UnityEngine;

public class PurchasePlatformInit : MonoBehaviour
{
    private void Awake()
    {
        if (PurchaseController.Instance() == null)
        {
            gameObject.AddComponent<PurchaseControllerAndroid>();
        }
    }
}
