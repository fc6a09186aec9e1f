/*
 * Shows one of three coin objects to reflect a location's protection mission percentage. Init
 * stores the location and resets to the first coin. Update maps the percentage to a coin index
 * each frame and switches coins only when the index changes. Re-enabling resets to the first coin
 * only once data has been set.
 */
using UnityEngine;

internal class PaydayWidget : MonoBehaviour
{
  private int m_currentState;
  private GameObject[] m_coins = new GameObject[3];
  private GlobeLocationData m_data;

  public PaydayWidget()
  {
  }

  private void Awake()
  {
    this.m_coins[0] = GameObjectUtils.FindChildGameObject(this.transform, "Coin_01");
    this.m_coins[1] = GameObjectUtils.FindChildGameObject(this.transform, "Coin_02");
    this.m_coins[2] = GameObjectUtils.FindChildGameObject(this.transform, "Coin_03");
  }

  private void OnEnable()
  {
    if (!(this.m_data != null))
      return;
    this.SetState(0);
  }

  public void Init(GlobeLocationData data)
  {
    this.m_data = data;
    this.SetState(0);
  }

  private void Update()
  {
    // Scaling by 2.95 and truncating maps a 0 to 1 percentage to the indices 0 to 2. For example,
    // 0.5 gives 1.475, which becomes 1, and 1.0 gives 2.95, which becomes 2.
    int state = (int) (this.m_data.GetProtectionMissionPercentage() * 2.95f);
    if (this.m_currentState == state)
      return;
    this.SetState(state);
  }

  private void SetState(int state)
  {
    this.m_currentState = state;
    // Every coin whose index is not the state is deactivated, so at most one coin is visible.
    for (int index = 0; index < this.m_coins.Length; ++index)
      GameObjectUtils.SetActiveRecursively(this.m_coins[index], index == state);
  }
}
