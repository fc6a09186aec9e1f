// Stand-in for NGUI's UIScrollBar (third-party UI library)
using UnityEngine;

/// <summary>
/// A scroll bar: scrollValue (0 to 1) says where the view is, barSize (0 to 1) how much of the content
/// it shows. Changing scrollValue calls onChange.
/// </summary>
public class UIScrollBar : MonoBehaviour
{
	public delegate void OnScrollBarChange(UIScrollBar sb);

	public OnScrollBarChange onChange;

	float mScroll;
	float mSize = 1f;

	public float scrollValue
	{
		get { return mScroll; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mScroll == v) return;
			mScroll = v;
			if (onChange != null) onChange(this);
		}
	}

	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}
}
