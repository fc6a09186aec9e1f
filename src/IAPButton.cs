/*
 * Opens the in-app purchase screen when this button is clicked.
 */
using UnityEngine;

internal class IAPButton : MonoBehaviour
{
  private void OnClick()
  {
    GameCurrencyController.Instance().ShowIAPScreen();
  }
}
