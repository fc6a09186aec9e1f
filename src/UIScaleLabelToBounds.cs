/*
 * Keeps a label's printed text inside an m_width by m_height box by changing this object's local
 * scale, and runs in edit mode too. Update re-measures only when the label's text differs from the
 * cached m_text; setting rescaleNow clears that cache to force a pass. Multiline labels with a
 * line width search for a scale at which the wrapped text matches the box's aspect ratio, while
 * other labels are only measured. Both paths finish with CheckScale, which shrinks the text to fit
 * or restores m_originalScale.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIScaleLabelToBounds : MonoBehaviour
{
	private UILabel m_label = null;
	
	public float m_width = 200.0f;
	public float m_height = 200.0f;
	public bool multiline = false;
	public bool splitLongWords = false;
	public bool rescaleNow = false;
	
	/// <summary>
	/// Captured in Awake and restored by CheckScale whenever the text fits at the current scale.
	/// </summary>
	private Vector3 m_originalScale = Vector3.one;
	private string m_text = string.Empty;

	void Awake()
	{
		m_label = gameObject.GetComponent<UILabel>();
        m_originalScale = transform.localScale;

		if( m_label == null )
		{
			Debug.LogError( "No UILabel on same object as UIScaleLabelToBounds", gameObject );
		}
		
		// When wrapping is on, the line width is forced to the whole-number box width.
		if(m_label != null && m_label.lineWidth > 0)
		{
			m_label.lineWidth = (int)m_width;
			m_width = Mathf.Floor(m_width);
		}
	}
	
	// Update is called once per frame
 	void Update()
	{
		if (rescaleNow)
		{
			rescaleNow = false;
			m_text = string.Empty;
		}
	
		DoUpdate();
	}
	
	public void DoUpdate()
	{
		if( (m_text != m_label.text) )
		{
			m_text = m_label.text;
			// Turns the two-character sequence backslash-n into real line breaks.
			string inString = m_text.Replace( "\\n", "\n" );
			
			UIFont font = m_label.font;
			if(multiline && m_label.lineWidth > 0)
			{			
				int safetyLoop = 0;
				float desiredTextBoundsAspectRatio = m_width/m_height;
				
				float desiredScale = transform.localScale.x;
				
				// calculate cropped size
				string croppedLabel = inString;
				Vector2 textSize;
				
				float croppedMaxScale = m_originalScale.x;
				// Without word splitting, the text wrapped at the original scale sets
				// croppedMaxScale: the largest scale at which that wrapped width still fits
				// m_width.
				if(!splitLongWords)
				{	
					m_label.font.WrapText(inString, out croppedLabel, m_label.lineWidth/m_originalScale.x, 0, m_label.maxLineCount, m_label.supportEncoding, m_label.symbolStyle);
							
					textSize = m_label.font.CalculatePrintedSize( croppedLabel, m_label.supportEncoding, m_label.symbolStyle );
					croppedMaxScale = m_width/textSize.x;
				}
								
				// calculate word wrapped text		 				 						
				m_label.font.WrapText( inString, out croppedLabel, m_label.lineWidth/Mathf.Max(desiredScale, 1), 0, m_label.maxLineCount, m_label.supportEncoding, m_label.symbolStyle );								 						
			
				// The wrap width is lineWidth divided by the scale, so the printed width times the
				// scale stays within lineWidth.
				textSize = m_label.font.CalculatePrintedSize( croppedLabel, m_label.supportEncoding, m_label.symbolStyle );

				float textBoundsAspectRatio = textSize.x/textSize.y;

				// determine crop direction:
				// crop width until we label fits in text bounds
				// width test is < if letter size is larger than the text bounds, else is >
				float directionMul = Mathf.Sign( textBoundsAspectRatio - desiredTextBoundsAspectRatio );

				if( directionMul != 0.0f )
				{
					float testAspectRatio = 0.0f;
					bool rescale = false;
					bool maxScaleReached = false;
					do
					{
						rescale = false;
						// Steps the scale by one unit, clamped between 1 and croppedMaxScale;
						// hitting either limit ends the search.
						desiredScale += directionMul;
						float clampedScale = Mathf.Clamp(desiredScale, 1, croppedMaxScale);
						if( desiredScale != clampedScale )
						{
							maxScaleReached = true;
							desiredScale = clampedScale;					
						}

						string outStr = string.Empty;
						font.WrapText(inString, out outStr, m_label.lineWidth/desiredScale, 0, m_label.maxLineCount, m_label.supportEncoding, m_label.symbolStyle);		 						
							
						Vector2 cropTextSize = font.CalculatePrintedSize( outStr, m_label.supportEncoding, m_label.symbolStyle ); 							
						
						testAspectRatio = cropTextSize.x/cropTextSize.y;
						// Keeps stepping while the aspect ratio stays on the same side of the
						// box's ratio, for at most 10 steps.
						if((testAspectRatio - desiredTextBoundsAspectRatio) * directionMul > 0.0f && !maxScaleReached)
						{
							// rescale text
							textSize = cropTextSize;
							rescale = true;
						}
						else
						{
							// On the final step, the new measurement replaces textSize only if it
							// allows a larger scale that still fits the box.
							float oldScaleDiff = Mathf.Min(m_width/textSize.x, m_height/textSize.y);
							float newScaleDiff = Mathf.Min(m_width/cropTextSize.x, m_height/cropTextSize.y);
							if(newScaleDiff > oldScaleDiff)	//check if we can get a bigger size out of the next label size
							{
								textSize = cropTextSize;
							}
						}
					}while(rescale && ++safetyLoop < 10);

					transform.localScale = new Vector3(desiredScale, desiredScale, transform.localScale.z );
				}

				// A true result has just reset the scale to m_originalScale, so the second call
				// checks that scale and shrinks it if the text no longer fits.
				if(CheckScale(textSize))
				{
					CheckScale(textSize);
				}
			}
			else
			{			
				string label = inString;
				
				if(m_label.lineWidth > 0)
				{
					if(transform.localScale.x > 0)
					{
						// recalc word wrapped text
						m_label.font.WrapText( inString, out label, m_label.lineWidth/transform.localScale.x, 0, m_label.maxLineCount, m_label.supportEncoding, m_label.symbolStyle ); 										
					}
				}

				// Empty text is measured as 1x1.
				Vector2 textSize = !string.IsNullOrEmpty(label) ? m_label.font.CalculatePrintedSize( label, m_label.supportEncoding, m_label.symbolStyle ) : Vector2.one;
			
				if(CheckScale(textSize))
				{
					CheckScale(textSize);			
				}
			}
		}
	}
	
	/// <summary>
	/// Returns false after shrinking the x and y scale by one shared factor that fits both limits.
	/// For text 300x50 at scale 1 in a 200x200 box, the factor is min(0.667, 4) = 0.667. Returns
	/// true after restoring m_originalScale.
	/// </summary>
	private bool CheckScale(Vector2 textSize)
	{
		Vector2 scaledTextSize = textSize;
		scaledTextSize.x *= transform.localScale.x;
		scaledTextSize.y *= transform.localScale.y;
		
		// rescale if needed
		if( scaledTextSize.x > m_width || scaledTextSize.y > m_height )
		{
			Vector3 newScale = transform.localScale;
		
			float scale = Mathf.Min( m_width/scaledTextSize.x, m_height/scaledTextSize.y );
			newScale.x *= scale;
			newScale.y *= scale;				

			transform.localScale = newScale;
			
			return false;
		}
		else
		{
			transform.localScale = m_originalScale;
			
			return true;
		}	
	}
}
