/*
 * Scales this root by the ratio of the screen's aspect to aspectX:aspectY and places each child
 * UI3DAnchor at a fractional spot on a region m_baseWidth wide. This is redone whenever the screen
 * size changes. The gizmo draws the rectangle at the design aspect.
 */
using UnityEngine;

//remember to add the anchor scripts too
public class UI3DRoot : MonoBehaviour 
{
	//this is how far left and right the camera set can see
	public int m_baseWidth = 900;
	
	public int aspectX = 3;
	public int aspectY = 2;
	
	private int m_currentHeight;
	private int m_currentWidth;
	
	void Update()
	{
		if( m_currentHeight != Screen.height || m_currentWidth != Screen.width )
		{
			float desiredAspect = ((float)aspectX)/((float)aspectY);
			
			float currentAspect = ((float)Screen.width)/((float)Screen.height);
			// A 3:2 design (1.5) on a 16:9 screen (about 1.778) gives a scale of about 1.185; with
			// width 900 the height below is about 506.
			float scale = currentAspect / desiredAspect;
			
			transform.localScale = Vector3.one * scale;
			
			float height = m_baseWidth/currentAspect;
			
			UI3DAnchor[] anchors = gameObject.GetComponentsInChildren<UI3DAnchor>();
			foreach( UI3DAnchor anchor in anchors )
			{
				Vector3 pos = Vector3.zero;
				pos.x = anchor.m_x * m_baseWidth * 0.5f;
				// m_x and m_y run from -1 to 1 across half the width and height, so an m_x of 1
				// puts an anchor 450 local units right. TransformPoint then applies the root's
				// scale and position.
				pos.y = anchor.m_y * height * 0.5f;
				
				anchor.transform.position = transform.TransformPoint(pos);
			}
			
		
			m_currentHeight = Screen.height;
			m_currentWidth = Screen.width;
		}
	}
	
	
	void OnDrawGizmos()
	{
		float height = m_baseWidth*(((float)aspectY)/((float)aspectX));

        Vector3 size  = new Vector3( m_baseWidth*0.5f, height*0.5f, 0.1f );
 
        Gizmos.color = Color.white;

        Vector3 v1 = new Vector3( -size.x, size.y, 0 );
        Vector3 v2 = new Vector3( size.x, size.y, 0 );
        Vector3 v3 = new Vector3( -size.x, -size.y, 0 );
        Vector3 v4 = new Vector3( size.x, -size.y, 0 );
		
		v1 = transform.TransformPoint(v1);
		v2 = transform.TransformPoint(v2);
		v3 = transform.TransformPoint(v3);
		v4 = transform.TransformPoint(v4);
 
        Gizmos.DrawLine( v1, v2 );
        Gizmos.DrawLine( v3, v4 );
        Gizmos.DrawLine( v1, v3 );
        Gizmos.DrawLine( v2, v4 );
	}
}
