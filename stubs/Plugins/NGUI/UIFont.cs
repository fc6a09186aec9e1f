// Stand-in for NGUI's UIFont (third-party UI library)
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bitmap font. The font art is not part of the project, so every glyph measures the same: half a
/// line wide, one line high. Sizes are in line heights (a label's scale turns them into pixels).
/// With encoding on, colour tags ([rrggbb] and [-]) take no room. A replacement font, when set, does
/// the work instead.
/// </summary>
public class UIFont : MonoBehaviour
{
	public enum SymbolStyle
	{
		None,
		Uncolored,
		Colored,
	}

	const float GLYPH_WIDTH = 0.5f;
	const float LINE_HEIGHT = 1f;

	UIFont mReplacement;
	Material mMat;

	public UIFont replacement
	{
		get { return mReplacement; }
		set { mReplacement = (value == this) ? null : value; }
	}

	public Material material
	{
		get { return (mReplacement != null) ? mReplacement.material : mMat; }
		set { mMat = value; }
	}

	/// <summary>Width of the widest line and height of all lines.</summary>
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		if (mReplacement != null) return mReplacement.CalculatePrintedSize(text, encoding, symbolStyle);
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		string[] lines = text.Split('\n');
		float width = 0f;
		foreach (string line in lines)
		{
			width = Mathf.Max(width, Measure(line, encoding));
		}
		return new Vector2(width, lines.Length * LINE_HEIGHT);
	}

	/// <summary>
	/// Breaks the text into lines no wider than width (0 or less: no limit), at spaces, splitting words
	/// longer than a line. At most 'lines' lines are kept (0: no limit) and, with height above 0, as many
	/// as fit in it. Returns false when text had to be dropped.
	/// </summary>
	public bool WrapText(string text, out string finalText, float width, float height, int lines, bool encoding, SymbolStyle symbolStyle)
	{
		if (mReplacement != null) return mReplacement.WrapText(text, out finalText, width, height, lines, encoding, symbolStyle);

		int maxLines = (lines > 0) ? lines : int.MaxValue;
		if (height > 0f) maxLines = Mathf.Min(maxLines, Mathf.Max(1, Mathf.FloorToInt(height / LINE_HEIGHT)));

		List<string> result = new List<string>();
		foreach (string paragraph in (text ?? string.Empty).Split('\n'))
		{
			string line = string.Empty;
			foreach (string word in paragraph.Split(' '))
			{
				string candidate = (line.Length == 0) ? word : line + " " + word;
				if (width <= 0f || Measure(candidate, encoding) <= width)
				{
					line = candidate;
					continue;
				}
				if (line.Length > 0) result.Add(line);
				string rest = word;
				while (rest.Length > 1 && Measure(rest, encoding) > width)
				{
					int n = 1;
					while (n < rest.Length && Measure(rest.Substring(0, n + 1), encoding) <= width) ++n;
					result.Add(rest.Substring(0, n));
					rest = rest.Substring(n);
				}
				line = rest;
			}
			result.Add(line);
		}

		bool fits = result.Count <= maxLines;
		if (!fits) result.RemoveRange(maxLines, result.Count - maxLines);
		finalText = string.Join("\n", result.ToArray());
		return fits;
	}

	static float Measure(string line, bool encoding)
	{
		int count = 0;
		for (int i = 0; i < line.Length; ++i)
		{
			int skip = encoding ? TagLength(line, i) : 0;
			if (skip > 0) i += skip - 1;
			else ++count;
		}
		return count * GLYPH_WIDTH;
	}

	/// <summary>Length of the colour tag starting at index i, or 0 when there is none.</summary>
	static int TagLength(string s, int i)
	{
		if (s[i] != '[') return 0;
		if (i + 2 < s.Length && s[i + 1] == '-' && s[i + 2] == ']') return 3;
		if (i + 7 < s.Length && s[i + 7] == ']')
		{
			for (int j = i + 1; j < i + 7; ++j)
			{
				if (System.Uri.IsHexDigit(s[j]) == false) return 0;
			}
			return 8;
		}
		return 0;
	}
}
