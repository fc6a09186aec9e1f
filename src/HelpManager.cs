/*
 * Collects HelpPopup markers into groups and shows them one at a time in an overlay, with a line
 * drawn from the dialog to the marker. Popups register while enabled and unregister when disabled,
 * and the help icon stays visible only while groups exist. Open pauses front-end time, counts the
 * groups that have a popup on screen and shows the first; Next steps through them; Close restores
 * time and hides everything. The dialog is moved away from its target, and the line starts at the
 * nearest anchor child.
 */
using UnityEngine;
using System.Collections.Generic;

public class HelpManager : MonoBehaviour
{
	public class PopupGroup
	{
		public string id = string.Empty;
		public List<HelpPopup> popups = new List<HelpPopup>(1);
		/// <summary>
		/// Recomputed by FlagOnScreenPopups on each Open; GetOnScreenPopupGroup counts only groups
		/// that have this set.
		/// </summary>
		public bool onScreen = true;
	}
		
	private UIPanel m_panel;
	private UILabel m_label;
	private UILabel m_nextButton;
	private GameObject m_nextButtonGO;
	private GameObject m_closeButtonGO;
	private LineRenderer m_lineRenderer;
	private BoxCollider m_collision;
	/// <summary>
	/// Number of groups flagged on screen at the last Open, used for the counter label and for
	/// stepping.
	/// </summary>
	private int m_numOnScreenPopups;
	private int m_currentHelp;
	
	/// <summary>
	/// Children of LineAnchors, used as possible start points for the pointer line.
	/// </summary>
	private List<Transform> m_anchors = new List<Transform>(4);
	
	// We track time when the manager opens and pause it until the user hits yes.
	// But if we cancel out we should restore that time.
	private bool m_timeEnabledWhenOpened = true;
	
	private List<PopupGroup> m_popupGroups = new List<PopupGroup>(8);
		
	private static HelpManager g_instance = null;
	
	private void Awake()
	{
		g_instance = this;
		
		m_panel = gameObject.GetComponent<UIPanel>();
		m_collision = gameObject.GetComponentInChildren<BoxCollider>();
		m_lineRenderer = gameObject.GetComponentInChildren<LineRenderer>();
		// Two points: one at the anchor and one at the target.
		m_lineRenderer.SetVertexCount(2);
		m_lineRenderer.useWorldSpace = true;
		
		
		GameObject label = GameObjectUtils.FindChildGameObject(transform, "MessageLabel");
		if (label)
		{
			m_label = label.GetComponent<UILabel>();
		}
		
		m_nextButtonGO = GameObjectUtils.FindChildGameObject(transform, "YesButton");
		if (m_nextButtonGO)
		{
			m_nextButton = m_nextButtonGO.GetComponentInChildren<UILabel>();
		}
		
		m_closeButtonGO = GameObjectUtils.FindChildGameObject(transform, "NoButton");

		Transform anchors = transform.FindChild("LineAnchors");
		if (anchors)
		{
			foreach (Transform anchor in anchors)
			{
				m_anchors.Add(anchor);
			}
		}
		
		// Starts closed, and because the flag defaults to true this leaves front-end time enabled.
		Close();
	}
	
	public void Register(HelpPopup popup)
	{
		// Popups are ignored during the tutorial, so they never enable the icon there.
		if (GameStateDataController.Instance().IsTutorial())
		{
			return;
		}

		// A popup with an empty group ID always gets its own group. A matching ID joins the first
		// group with that ID and leaves the icon as it is.
		if (!string.IsNullOrEmpty(popup.m_groupID))
		{
			foreach (PopupGroup group in m_popupGroups)
			{
				if (group.id == popup.m_groupID)
				{
					group.popups.Add(popup);
					return;
				}
			}
		}
		
		PopupGroup newGroup = new PopupGroup();
		newGroup.id = popup.m_groupID;
		newGroup.popups.Add(popup);
		m_popupGroups.Add(newGroup);
		
		if (HelpButton.Instance())
		{
			HelpButton.Instance().SetIconEnabled(true);
		}
	}
	
	public void Unregister(HelpPopup popup)
	{
		// Finds the group that holds the popup, drops the group once it is empty, and hides the
		// icon when no groups remain; an unknown popup is ignored.
		for (int i = m_popupGroups.Count - 1; i >= 0; i--)
		{
			if (m_popupGroups[i].popups.Contains(popup))
			{
				m_popupGroups[i].popups.Remove(popup);
				if (m_popupGroups[i].popups.Count == 0)
				{
					m_popupGroups.RemoveAt(i);
				}
				
				if (m_popupGroups.Count == 0 && HelpButton.Instance())
				{
					HelpButton.Instance().SetIconEnabled(false);
				}
				
				return;
			}
		}
	}
	
	public void Open()
	{
		GameObjectUtils.SetActiveRecursively(gameObject, true);
		
		// Saved so that Close can put time back the way it was.
		m_timeEnabledWhenOpened = FETimeManager.Instance().enabled;
		FETimeManager.Instance().enabled = false;
		
		if (m_popupGroups.Count > 0)
		{
			m_numOnScreenPopups = FlagOnScreenPopups();
			if (m_numOnScreenPopups > 0)
			{
				m_currentHelp = 0;
				UpdateDialogText(m_currentHelp);
	
				m_panel.enabled = true;
				m_collision.enabled = true;
			}
		}

		// With no group on screen nothing is shown, so the overlay closes again and time runs on.
		if (!IsOpen())
		{
			Close();
		}
	}
	
	public void Close()
	{
		FETimeManager.Instance().enabled = m_timeEnabledWhenOpened;
		
		m_panel.enabled = false;
		m_lineRenderer.enabled = false;
		m_collision.enabled = false;
		GameObjectUtils.SetActiveRecursively(gameObject, false);
	}
	
	public void ShowOneOffMessage(string message, Vector3 position)
	{
		GameObjectUtils.SetActiveRecursively(gameObject, true);

		GameObjectUtils.SetActiveRecursively(m_nextButtonGO, false);
		GameObjectUtils.SetActiveRecursively(m_closeButtonGO, false);
		// A one-off message has no buttons and does not pause time. Forcing this flag true means
		// the next Close leaves time enabled.
		m_timeEnabledWhenOpened = true;
		
		MoveDialogToBestScreenPosition(position);
		Transform anchor = GetClosestAnchor(position);
		m_lineRenderer.SetPosition(0, anchor.position);
		m_lineRenderer.SetPosition(1, position);
		m_lineRenderer.enabled = true;
		
		m_label.text = message;

		m_panel.enabled = true;
	}
	
	public void Next()
	{
		if (IsOpen())
		{
			// Advances to the next on-screen group and refreshes the text, line and counter.
			m_currentHelp = MathUtils.Wrap(m_currentHelp + 1, 0, m_numOnScreenPopups - 1);
			UpdateDialogText(m_currentHelp);
		}
	}
	
	public bool IsOpen()
	{
		// The panel's enabled state is the only open flag; ShowOneOffMessage also sets it.
		return m_panel.enabled;
	}
	
	private void UpdateDialogText(int help)
	{
		PopupGroup group = GetOnScreenPopupGroup(help);

		if (group != null)
		{
			HelpPopup popup = GetBestPopup(group);
		
			m_label.text = popup.GetText();
			MoveDialogToBestScreenPosition(popup);
			Transform anchor = GetClosestAnchor(popup.transform.position);
			m_lineRenderer.SetPosition(0, anchor.position);
			m_lineRenderer.SetPosition(1, popup.transform.position);
			m_lineRenderer.enabled = true;
			
			// For example, index 1 with 3 groups on screen reads 2/3.
			m_nextButton.text = (help + 1).ToString() + "/" + m_numOnScreenPopups;
		}
	}
	
	/// <summary>
	/// Returns the on-screen popup farthest, by squared distance, from the world point under the
	/// screen center; if none is on screen, the first popup is returned.
	/// </summary>
	private HelpPopup GetBestPopup(PopupGroup group)
	{
		float bestDist = 0;
		HelpPopup best = group.popups[0];
		
		Vector3 screenCenter = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);
		Vector3 worldCenter = Camera.main.ScreenToWorldPoint(screenCenter);
		foreach (HelpPopup popup in group.popups)
		{
			if (IsOnScreen(popup))
			{
				float dist = (worldCenter - popup.transform.position).sqrMagnitude;
				if (dist > bestDist)
				{
					bestDist = dist;
					best = popup;
				}
			}
		}
		return best;
	}
	
	private Transform GetClosestAnchor(Vector3 pos)
	{
		// Falls back to the manager's own transform when there are no anchors.
		Transform best = transform;
		float bestDist = float.MaxValue;
		foreach (Transform anchor in m_anchors)
		{
			float dist = (anchor.position - pos).sqrMagnitude;
			if (dist < bestDist)
			{
				best = anchor;
				bestDist = dist;
			}
		}
		return best;
	}
	
	private int FlagOnScreenPopups()
	{
		int count = 0;
		foreach (PopupGroup group in m_popupGroups)
		{
			group.onScreen = false;
			
			foreach (HelpPopup popup in group.popups)
			{
				if (IsOnScreen(popup))
				{
					group.onScreen = true;
				}
			}
			if (group.onScreen)
			{
				count++;
			}
		}
		return count;
	}
	
	private bool IsOnScreen(HelpPopup popup)
	{
		Vector3 pos = popup.transform.position;
		Vector3 screenPos = Camera.main.WorldToScreenPoint(pos);
		// The bounds are strict, so a point exactly on an edge counts as off screen; depth is not
		// checked.
		return screenPos.x > 0 && 
								 screenPos.x < Screen.width && 
								 screenPos.y > 0 && 
								 screenPos.y < Screen.height;
	}
	
	private PopupGroup GetOnScreenPopupGroup(int onScreenIndex)
	{
		foreach (PopupGroup group in m_popupGroups)
		{
			if (group.onScreen)
			{
				// Counts down only over on-screen groups. With A off, B on and C on, index 1
				// returns C; an index past the last returns null.
				if (onScreenIndex-- == 0)
				{
					return group;
				}
			}
		}
		return null;
	}
	
	private void MoveDialogToBestScreenPosition(HelpPopup popup)
	{
		MoveDialogToBestScreenPosition(popup.transform.position);
	}
	
	private void MoveDialogToBestScreenPosition(Vector3 position)
	{
		// On a 1000x800 screen, a target at (300, 200) lies in the 200..800 middle band, left of
		// and below center, so the dialog moves to (700, 560) in the opposite quadrant. A target
		// at x 100 leaves the dialog centered.
		Vector3 screenPos = Camera.main.WorldToScreenPoint(position);
		float leftLimit = Screen.width * 0.2f;
		float rightLimit = Screen.width * 0.8f;
		Vector3 center = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);
		Vector3 newCenter = center;
		if (screenPos.x > leftLimit && screenPos.x < rightLimit)
		{
			// It's in the middle of the screen, so we will move it to fit.
			if (screenPos.x < center.x && screenPos.y < center.y)
			{
				newCenter = new Vector3(Screen.width * 0.7f, Screen.height * 0.7f);
			}
			else if (screenPos.x < center.x && screenPos.y > center.y)
			{
				newCenter = new Vector3(Screen.width * 0.7f, Screen.height * 0.3f);
			}
			else if (screenPos.x > center.x && screenPos.y < center.y)
			{
				newCenter = new Vector3(Screen.width * 0.3f, Screen.height * 0.7f);
			}
			else
			{
				newCenter = new Vector3(Screen.width * 0.3f, Screen.height * 0.3f);
			}
		}
		
		Vector3 pos = Camera.main.ScreenToWorldPoint(newCenter);
		// Keeps the dialog's own depth, so only x and y follow the converted point.
		pos.z = transform.position.z;
		transform.position = pos;
	}
	
	public static HelpManager Instance()
	{
		return g_instance;
	}
}
