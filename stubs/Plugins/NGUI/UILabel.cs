// Stand-in for NGUI's UILabel (third-party UI library)
using UnityEngine;

/// <summary>
/// A widget showing text in a font. Its size is the printed size of the text once wrapped to
/// lineWidth (pixels, turned into font units by the label's scale) and cut to maxLineCount lines.
/// </summary>
public class UILabel : UIWidget
{
	UIFont mFont;
	string mText = string.Empty;
	int mLineWidth;
	int mMaxLineCount;
	bool mEncoding = true;
	UIFont.SymbolStyle mSymbols = UIFont.SymbolStyle.Uncolored;

	public UIFont font
	{
		get { return mFont; }
		set { mFont = value; }
	}

	public string text
	{
		get { return mText; }
		set { mText = value ?? string.Empty; }
	}

	/// <summary>Maximum line width in pixels; 0 means lines are never wrapped.</summary>
	public int lineWidth
	{
		get { return mLineWidth; }
		set { mLineWidth = value; }
	}

	/// <summary>Maximum number of lines shown; 0 means no limit.</summary>
	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set { mMaxLineCount = value; }
	}

	/// <summary>Whether colour tags in the text are read as colours rather than shown.</summary>
	public bool supportEncoding
	{
		get { return mEncoding; }
		set { mEncoding = value; }
	}

	public UIFont.SymbolStyle symbolStyle
	{
		get { return mSymbols; }
		set { mSymbols = value; }
	}

	/// <summary>A label draws with its font's material; with no font (its art is a blank placeholder), with a blank one of its own.</summary>
	public override Material material
	{
		get { return (mFont != null) ? mFont.material : (base.material ?? (base.material = new Material((Shader)null))); }
		set { base.material = value; }
	}

	/// <summary>The text as it is shown: wrapped to the line width and cut to the line count.</summary>
	string processedText
	{
		get
		{
			if (mFont == null) return mText;
			float scale = transform.localScale.x;
			float width = (mLineWidth > 0 && scale > 0f) ? mLineWidth / scale : 0f;
			string result;
			mFont.WrapText(mText, out result, width, 0f, mMaxLineCount, mEncoding, mSymbols);
			return result;
		}
	}

	public override Vector2 relativeSize
	{
		get { return (mFont != null) ? mFont.CalculatePrintedSize(processedText, mEncoding, mSymbols) : Vector2.zero; }
	}
}
