// Stand-in for NGUI's NGUIMath (third-party UI library)
using UnityEngine;

/// <summary>Maths on widget rectangles.</summary>
public static class NGUIMath
{
	/// <summary>World-space bounds of the widgets under trans (inactive ones too with considerInactive).</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans, bool considerInactive)
	{
		return CalculateBounds(trans, null, considerInactive);
	}

	/// <summary>Bounds of the widgets under child, in root's local space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		return CalculateBounds(child, root, false);
	}

	static Bounds CalculateBounds(Transform trans, Transform space, bool considerInactive)
	{
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>(considerInactive);
		if (widgets.Length == 0)
		{
			return new Bounds(ToSpace(trans, Vector3.zero, space), Vector3.zero);
		}
		bool first = true;
		Bounds b = new Bounds();
		foreach (UIWidget w in widgets)
		{
			Vector2 min, max;
			w.GetLocalRect(out min, out max);
			Vector3[] corners =
			{
				new Vector3(min.x, min.y, 0f),
				new Vector3(min.x, max.y, 0f),
				new Vector3(max.x, max.y, 0f),
				new Vector3(max.x, min.y, 0f),
			};
			foreach (Vector3 c in corners)
			{
				Vector3 p = ToSpace(w.transform, c, space);
				if (first)
				{
					b = new Bounds(p, Vector3.zero);
					first = false;
				}
				else
				{
					b.Encapsulate(new Bounds(p, Vector3.zero));
				}
			}
		}
		return b;
	}

	/// <summary>
	/// Takes a point from t's local space up through the parents into space's local space (world space
	/// when space is null or not above t).
	/// </summary>
	static Vector3 ToSpace(Transform t, Vector3 p, Transform space)
	{
		while (t != null && t != space)
		{
			Vector3 s = t.localScale;
			p = t.localRotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + t.localPosition;
			t = t.parent;
		}
		return p;
	}
}
