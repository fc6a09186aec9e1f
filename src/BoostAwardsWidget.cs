/*
 * Shows a stacked popup of boost awards that slides in from the left when XP, war point or
 * research point boosts arrive as Sigslot signals. Each award handler adds to a running total if
 * its row is already shown, or starts a fresh total and gives the row a slot below the title.
 * Every award resets one shared five-second timer. While that timer is positive, Update eases all
 * active rows toward x=0; afterwards it eases them back to the hidden offset and deactivates each
 * row once it is within 0.05 of it.
 */
using UnityEngine;

internal class BoostAwardsWidget : MonoBehaviour 
{
	Transform m_titleWidget;
	Transform m_xpWidget;
	Transform m_scoreWidget;
	Transform m_researchPointsWidget;
	int m_xp;
	int m_score;
	int m_researchPoints;
	float m_timeToLive;	// time left before widget slides off the screen again
	
	/// <summary>
	/// X position of hidden rows; rows start here and slide back to it when the timer runs out.
	/// </summary>
	public float m_hiddenOffsetX = -250.0f;
	/// <summary>
	/// Vertical spacing per slot, negative so higher slots sit lower: slot 2 is placed at y = -50.
	/// </summary>
	public float m_slotHeight = -25.0f;
	/// <summary>
	/// Fraction of the remaining distance covered each frame by Mathf.Lerp, so rows slow as they
	/// near their target and the speed depends on frame rate.
	/// </summary>
	public float m_slideSpeed = 0.1f;

	#region unity
	void Awake()
	{
		m_titleWidget = SetupWidget("Title");
		m_xpWidget = SetupWidget("XP");
		m_scoreWidget = SetupWidget("Score");
		m_researchPointsWidget = SetupWidget("ResearchPoints");
	}

	/// <summary>
	/// Parks the named child at the hidden x offset and deactivates it, so every row starts off
	/// screen and inactive; returns null when no such child exists.
	/// </summary>
	Transform SetupWidget(string name)
	{
		Transform widget = transform.FindChild(name);
		if (widget)
		{
			Vector3 localPosition = widget.localPosition;
			localPosition.x = m_hiddenOffsetX;
			widget.localPosition = localPosition;
			GameObjectUtils.SetActiveRecursively(widget.gameObject, false);
		}
		return widget;
	}

	void Start()
	{
		// Slot names must match the handler method names below, and OnDestroy unregisters the same
		// three.
		SigslotController.RegisterSlot(this, "OnXpBoostAwarded");
		SigslotController.RegisterSlot(this, "OnWarPointsBoostAwarded");
		SigslotController.RegisterSlot(this, "OnResearchPointsBoostAwarded");
	}
	
	void OnDestroy()
	{
		SigslotController.UnRegisterSlot(this, "OnXpBoostAwarded");
		SigslotController.UnRegisterSlot(this, "OnWarPointsBoostAwarded");
		SigslotController.UnRegisterSlot(this, "OnResearchPointsBoostAwarded");
	}

	void OnXpBoostAwarded(int xpBoost)
	{
		OnWidgetUpdated(m_xpWidget, ref m_xp, ref xpBoost);
	}

	void OnWarPointsBoostAwarded(int wpBoost)
	{
		OnWidgetUpdated(m_scoreWidget, ref m_score, ref wpBoost);
	}

	void OnResearchPointsBoostAwarded(int rpBoost)
	{
		OnWidgetUpdated(m_researchPointsWidget, ref m_researchPoints, ref rpBoost);
	}

	/// <summary>
	/// An active row means the previous award is still on screen, so the boost accumulates: +100
	/// then +50 shows "+150". An inactive row restarts from the new value and is positioned by
	/// ActivateWidget.
	/// </summary>
	void OnWidgetUpdated(Transform widget, ref int currentValue, ref int newValue)
	{
		if (widget.gameObject.activeInHierarchy)
			currentValue += newValue;
		else
		{
			currentValue = newValue;
			ActivateWidget(widget);
		}
		m_timeToLive = 5.0f;	// the number of seconds it will take for the widget to disappear off the screen again
		UILabel label = widget.gameObject.GetComponentInChildren<UILabel>();
		label.text = "+" + NGUIUtils.GetNiceNumber(currentValue);
	}

	void Update()
	{
		// The timer keeps falling below zero after it expires; visibility only tests its sign.
		m_timeToLive -= Time.deltaTime;
		bool visible = (m_timeToLive > 0.0f);

		UpdateWidget(m_titleWidget, visible);
		UpdateWidget(m_xpWidget, visible);
		UpdateWidget(m_scoreWidget, visible);
		UpdateWidget(m_researchPointsWidget, visible);
	}

	void UpdateWidget(Transform widget, bool visible)
	{
		// Inactive rows are skipped, so only rows that an award has activated move.
		if (widget.gameObject.activeInHierarchy)
		{
			float targetOffset = visible ? 0.0f : m_hiddenOffsetX;
			Vector3 localPosition = widget.localPosition;
			localPosition.x = Mathf.Lerp(localPosition.x, targetOffset, m_slideSpeed);
			widget.localPosition = localPosition;

			// Rows are deactivated only while sliding out. Being within 0.05 of the hidden offset
			// counts as arrived, because the lerp only approaches its target.
			if (!visible && MathUtils.SloppyCompare(localPosition.x, targetOffset, 0.05f))
				GameObjectUtils.SetActiveRecursively(widget.gameObject, false);
		}
	}

	/// <summary>
	/// The slot is 1 plus the number of other active boost rows, so a new row joins below those
	/// already shown: with XP shown, a new score row gets slot 2. The row starts at the hidden x
	/// and Update slides it in. If the title is not visible, it is placed at y=0 and activated.
	/// </summary>
	void ActivateWidget(Transform widget)
	{
		int slot = 1;
		if (widget != m_xpWidget && m_xpWidget.gameObject.activeInHierarchy)
			++slot;
		if (widget != m_scoreWidget && m_scoreWidget.gameObject.activeInHierarchy)
			++slot;
		if (widget != m_researchPointsWidget && m_researchPointsWidget.gameObject.activeInHierarchy)
			++slot;
		
		Vector3 localPosition = widget.localPosition;
		localPosition.x = m_hiddenOffsetX;
		localPosition.y = m_slotHeight * slot;
		widget.localPosition = localPosition;
		GameObjectUtils.SetActiveRecursively(widget.gameObject, true);
		
		if (!m_titleWidget.gameObject.activeInHierarchy)
		{
			localPosition = m_titleWidget.localPosition;
			localPosition.x = m_hiddenOffsetX;
			localPosition.y = 0.0f;
			m_titleWidget.localPosition = localPosition;
			GameObjectUtils.SetActiveRecursively(m_titleWidget.gameObject, true);
		}
	}
	#endregion
}
