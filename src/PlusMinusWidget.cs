/*
 * Plus and minus counter with press-and-hold repeat. The button messages set m_increment to +1 or
 * -1 and step once at once. Update then keeps stepping while the increment is non-zero, and the
 * wait between steps shrinks each time. Allocate clamps the value to m_min and m_max and updates
 * the label. It reports the value to m_target through m_functionName, greys out the button at
 * whichever limit was reached, and stops the repeat there.
 */
using UnityEngine;

internal class PlusMinusWidget : MonoBehaviour
{
  private const float FIRST_ALLOCATION_TIME = 1f;
  private const float MIN_TIME_BETWEEN_ALLOCATION = 0.1f;
  private int m_allocated = 1;
  private int m_increment;
  private float m_timeAllocating;
  /// <summary>
  /// The current wait before the next repeated step. It starts at FIRST_ALLOCATION_TIME and is
  /// reset there on each new press.
  /// </summary>
  private float m_timeToNextAllocation = FIRST_ALLOCATION_TIME;
  private Transform m_minusButton;
  private Transform m_plusButton;
  private UILabel m_allocatedLabel;
  public GameObject m_target;
  public int m_min;
  public int m_max = int.MaxValue;
  public string m_functionName = "OnNumChanged";

  public PlusMinusWidget()
  {
  }

  private void Awake()
  {
    this.m_minusButton = GameObjectUtils.FindChildTransform(this.transform, "MinusButton");
    this.m_plusButton = GameObjectUtils.FindChildTransform(this.transform, "PlusButton");
    this.m_allocatedLabel = GameObjectUtils.GetChildComponent<UILabel>(this.transform, "NumLabel");
  }

  /// <summary>
  /// The increment is set to 0 before Allocate, so Init clamps the value and refreshes the buttons
  /// without sending a change message.
  /// </summary>
  public void Init(int num, int min, int max)
  {
    this.m_allocated = num;
    this.m_min = min;
    this.m_max = max;
    this.m_increment = 0;
    this.Allocate();
  }

  private void Update()
  {
    if (this.m_increment == 0)
      return;
    this.m_timeAllocating += Time.deltaTime;
    if (this.m_timeAllocating <= this.m_timeToNextAllocation)
      return;
    this.m_timeAllocating = 0.0f;
    // The wait shrinks by a quarter after each repeated step: 1 s, then 0.75, 0.5625, and so on,
    // never going below 0.1 s.
    this.m_timeToNextAllocation *= 0.75f;
    this.m_timeToNextAllocation = Mathf.Max(this.m_timeToNextAllocation, MIN_TIME_BETWEEN_ALLOCATION);
    this.Allocate();
  }

  private void Allocate()
  {
    this.m_allocated += this.m_increment;
    this.m_allocated = Mathf.Clamp(this.m_allocated, this.m_min, this.m_max);
    this.m_allocatedLabel.text = this.m_allocated.ToString();
    // A message goes out only when a step was actually requested. RequireReceiver makes Unity log
    // an error if the target has no such method.
    if (this.m_increment != 0 && this.m_target != null)
      this.m_target.SendMessage(this.m_functionName, this.m_allocated, SendMessageOptions.RequireReceiver);
    if (this.m_allocated == this.m_min)
    {
      this.m_increment = 0;
      NGUIUtils.ActivateButton(this.m_minusButton, false);
    }
    else if (!this.m_minusButton.collider.enabled)
      NGUIUtils.ActivateButton(this.m_minusButton, true);
    // Reaching either limit zeroes the increment, which ends the repeat in Update even while the
    // button is still held.
    if (this.m_allocated == this.m_max)
    {
      this.m_increment = 0;
      NGUIUtils.ActivateButton(this.m_plusButton, false);
    }
    else
    {
      if (this.m_plusButton.collider.enabled)
        return;
      NGUIUtils.ActivateButton(this.m_plusButton, true);
    }
  }

  private void OnStartAdding()
  {
    this.m_increment = 1;
    this.m_timeAllocating = 0.0f;
    this.m_timeToNextAllocation = FIRST_ALLOCATION_TIME;
    this.Allocate();
  }

  private void OnStopAdding()
  {
    this.m_increment = 0;
  }

  private void OnStartRemoving()
  {
    this.m_increment = -1;
    this.m_timeAllocating = 0.0f;
    this.m_timeToNextAllocation = FIRST_ALLOCATION_TIME;
    this.Allocate();
  }

  private void OnStopRemoving()
  {
    this.m_increment = 0;
  }
}
