// Stand-in for NGUI's UIDraggablePanel (third-party UI library)
using UnityEngine;

/// <summary>
/// Scrolls the contents of the clipping UIPanel on the same object: a drag moves the panel's
/// transform and its clip rectangle the opposite way, so the contents slide under a fixed window.
/// Drags are in the panel's local units (a pixel under a pixel-perfect root), along the axes that
/// scale allows. On release the contents are pulled back to cover the window (restrictWithinPanel),
/// and contents smaller than the window sit at its top left. The scroll bars show where the window
/// is; moving a bar scrolls the panel.
/// </summary>
public class UIDraggablePanel : MonoBehaviour
{
	public Vector3 scale = new Vector3(1f, 1f, 0f);
	public bool restrictWithinPanel = true;
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;

	UIPanel mPanel;
	bool mIgnoreCallbacks;

	UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	bool clipped
	{
		get { return panel != null && panel.clipping != UIPanel.Clipping.None; }
	}

	void Start()
	{
		if (horizontalScrollBar != null) horizontalScrollBar.onChange += OnScrollBar;
		if (verticalScrollBar != null) verticalScrollBar.onChange += OnScrollBar;
		UpdateScrollbars(true);
	}

	void OnScrollBar(UIScrollBar sb)
	{
		if (mIgnoreCallbacks) return;
		float x = (horizontalScrollBar != null) ? horizontalScrollBar.scrollValue : 0f;
		float y = (verticalScrollBar != null) ? verticalScrollBar.scrollValue : 0f;
		SetDragAmount(x, y, false);
	}

	public void Press(bool pressed)
	{
		if (!pressed && restrictWithinPanel) RestrictWithinBounds();
	}

	public void Drag(Vector2 delta)
	{
		MoveRelative(new Vector3(delta.x * scale.x, delta.y * scale.y, 0f));
	}

	/// <summary>Moves the contents by relative, keeping the window where it is.</summary>
	public void MoveRelative(Vector3 relative)
	{
		Move(relative);
		UpdateScrollbars(false);
	}

	/// <summary>Shows the top left of the contents.</summary>
	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, true);
	}

	/// <summary>Scrolls to x (0 left to 1 right) and y (0 top to 1 bottom) of the contents' hidden part.</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		if (!clipped) return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
		Rect clip = panel.clipRange;
		Vector3 offset = Vector3.zero;
		if (scale.x != 0f)
		{
			float left = (b.size.x > clip.width) ? Mathf.Lerp(b.min.x, b.max.x - clip.width, x) : b.min.x;
			offset.x = clip.x - left;
		}
		if (scale.y != 0f)
		{
			float top = (b.size.y > clip.height) ? Mathf.Lerp(b.max.y, b.min.y + clip.height, y) : b.max.y;
			offset.y = clip.y + clip.height - top;
		}
		Move(offset);
		if (updateScrollbars) UpdateScrollbars(false);
	}

	/// <summary>Sets the bars' size and value from where the window is over the contents.</summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (!clipped) return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
		Rect clip = panel.clipRange;
		mIgnoreCallbacks = true;
		if (horizontalScrollBar != null)
		{
			float before = Mathf.Max(0f, clip.x - b.min.x);
			float after = Mathf.Max(0f, b.max.x - (clip.x + clip.width));
			horizontalScrollBar.barSize = (b.size.x > 0f) ? clip.width / b.size.x : 1f;
			horizontalScrollBar.scrollValue = (before + after > 0f) ? before / (before + after) : 0f;
		}
		if (verticalScrollBar != null)
		{
			float before = Mathf.Max(0f, b.max.y - (clip.y + clip.height));
			float after = Mathf.Max(0f, clip.y - b.min.y);
			verticalScrollBar.barSize = (b.size.y > 0f) ? clip.height / b.size.y : 1f;
			verticalScrollBar.scrollValue = (before + after > 0f) ? before / (before + after) : 0f;
		}
		mIgnoreCallbacks = false;
	}

	void RestrictWithinBounds()
	{
		if (!clipped) return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
		Rect clip = panel.clipRange;
		Vector3 offset = Vector3.zero;
		if (scale.x != 0f) offset.x = Constrain(b.min.x, b.max.x, clip.x, clip.x + clip.width, true);
		if (scale.y != 0f) offset.y = Constrain(b.min.y, b.max.y, clip.y, clip.y + clip.height, false);
		if (offset.x != 0f || offset.y != 0f) MoveRelative(offset);
	}

	/// <summary>How far to move min..max so it covers the window, or sits at its start when smaller.</summary>
	static float Constrain(float min, float max, float viewMin, float viewMax, bool startAtMin)
	{
		if (max - min <= viewMax - viewMin) return startAtMin ? viewMin - min : viewMax - max;
		if (min > viewMin) return viewMin - min;
		if (max < viewMax) return viewMax - max;
		return 0f;
	}

	void Move(Vector3 relative)
	{
		transform.localPosition = transform.localPosition + relative;
		if (panel == null) return;
		Rect clip = panel.clipRange;
		clip.x -= relative.x;
		clip.y -= relative.y;
		panel.clipRange = clip;
	}
}
