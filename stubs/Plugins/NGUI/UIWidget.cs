// Stand-in for NGUI's UIWidget (third-party UI library)
using UnityEngine;

/// <summary>
/// Base of everything NGUI draws: a colour, a material and a rectangle placed around the pivot in the
/// widget's own transform space (1 by 1 unless the widget measures itself). Drawing is not done.
/// </summary>
public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	Color mColor = Color.white;
	Pivot mPivot = Pivot.Center;
	Material mMat;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public virtual Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}

	/// <summary>
	/// Changing the pivot moves the widget so that its bottom-left corner stays where it was, so only
	/// the side it grows from changes.
	/// </summary>
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			Vector2 min, max;
			GetLocalRect(out min, out max);
			Vector2 before = min;
			mPivot = value;
			GetLocalRect(out min, out max);
			Transform t = transform;
			Vector3 d = new Vector3((before.x - min.x) * t.localScale.x, (before.y - min.y) * t.localScale.y, 0f);
			t.localPosition = t.localPosition + t.localRotation * d;
		}
	}

	/// <summary>Where the pivot sits across the rectangle: x 0 left to 1 right, y 0 top to 1 bottom.</summary>
	public Vector2 pivotOffset
	{
		get
		{
			int i = (int)mPivot;
			return new Vector2((i % 3) * 0.5f, (i / 3) * 0.5f);
		}
	}

	/// <summary>Size of the widget in its own transform space.</summary>
	public virtual Vector2 relativeSize
	{
		get { return Vector2.one; }
	}

	/// <summary>Corners of the widget's rectangle in its own transform space.</summary>
	internal void GetLocalRect(out Vector2 min, out Vector2 max)
	{
		Vector2 size = relativeSize;
		Vector2 po = pivotOffset;
		float left = -po.x * size.x;
		float top = po.y * size.y;
		min = new Vector2(left, top - size.y);
		max = new Vector2(left + size.x, top);
	}
}
