/*
 * Component whose Init and lifecycle methods are all empty, so it has no effect.
 */
using UnityEngine;

internal class LocationStatusLabel : MonoBehaviour
{
  public LocationStatusLabel()
  {
  }

  private void Awake()
  {
  }

  public void Init(GlobeLocationData data)
  {
  }

  private void Update()
  {
  }
}
