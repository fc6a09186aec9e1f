using UnityEngine;

/// <summary>
/// A button that pays zomberries (gold) for something: it shows the price and, when clicked and
/// paid, sends m_paidMessage up its hierarchy, so the widget above it (OnZomberriesPaid,
/// OnZomberriesPaidForTraining, OnZomberriesPaidForHealth...) does what was paid for. Without
/// enough zomberries nothing is sent.
/// </summary>
public class ZomberriesButton : MonoBehaviour
{
	public string m_paidMessage = "OnZomberriesPaid";

	private int m_numZomberries = 0;
	private string m_description = string.Empty;
	private UILabel m_label;

	void Awake()
	{
		m_label = gameObject.GetComponentInChildren<UILabel>();
	}

	/// <summary>
	/// The price and what it buys, as the spend is logged.
	/// </summary>
	public void SetNumZomberriesNeeded(int numZomberries, string description)
	{
		m_numZomberries = numZomberries;
		m_description = description;

		if (m_label != null)
		{
			m_label.text = "" + m_numZomberries;
		}
	}

	/// <summary>
	/// The front end's currency controller offers more gold when there is too little; without it
	/// the spend is simply refused.
	/// </summary>
	void OnClick()
	{
		bool paid;
		if (GameCurrencyController.Instance() != null)
		{
			paid = GameCurrencyController.Instance().SpendZomberries(m_numZomberries, m_description);
		}
		else
		{
			paid = PlayerData15.Instance().SpendZomberries(m_numZomberries, m_description);
		}

		if (paid)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				t.gameObject.SendMessage(m_paidMessage, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// The price of skipping game time. A full acceleration bar, at ZomberryParams' fill price,
	/// runs the game for m_fullBarSeconds at the accelerated time scale; skipping time costs the
	/// same per game second, and any time left costs at least one zomberry.
	/// </summary>
	public static int GetNumZomberriesForTime(float gameSeconds)
	{
		if (gameSeconds <= 0.0f)
		{
			return 0;
		}

		TimeData timeData = TimeData.Instance();
		float gameSecondsPerBar = timeData.m_fullBarSeconds * timeData.m_acceleratedTimeScale;
		float bars = gameSeconds / gameSecondsPerBar;
		return Mathf.Max(1, Mathf.CeilToInt(bars * ZomberryParams.Instance().m_fillAccelerationBarCost));
	}
}
