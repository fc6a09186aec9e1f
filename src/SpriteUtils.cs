/*
 * Static helpers that draw textured sprites and a progress bar with immediate-mode GL calls in
 * screen pixels, matching the pixel matrix GUIManager sets before its callbacks. RenderSprite
 * draws one quad inside its own GL.Begin/GL.End pair. RenderBatchedSprite emits only the four
 * vertices, so many sprites can share one GL.QUADS batch. The Vector3 overloads convert a
 * bottom-left position plus a size into edge extents.
 */
using UnityEngine;

public class SpriteUtils : MonoBehaviour
{
	public static void RenderSprite( Vector3 screenPosition, float width, float height, Vector2 bottomLeftUV, Vector2 topRightUV )
	{
		// Position (10, 20) with width 30 and height 40 gives left 10, right 40, bottom 20 and top
		// 60.
		float left = screenPosition.x;
		float right = screenPosition.x + width;
		float top = screenPosition.y+height;
		float bottom = screenPosition.y;
		
		RenderSprite( left, right, top, bottom, bottomLeftUV, topRightUV );
	}
	
	public static void RenderSprite( float leftExtent, float rightExtent, float topExtent, float bottomExtent, Vector2 bottomLeftUV, Vector2 topRightUV )
	{
		GL.Begin( GL.QUADS );
		
		RenderBatchedSprite( leftExtent, rightExtent, topExtent, bottomExtent, bottomLeftUV, topRightUV );
		
		GL.End();
	}
	
	public static void RenderBatchedSprite( Vector3 screenPosition, float width, float height, Vector2 bottomLeftUV, Vector2 topRightUV )
	{
		float left = screenPosition.x;
		float right = screenPosition.x + width;
		float top = screenPosition.y+height;
		float bottom = screenPosition.y;
		
		RenderBatchedSprite( left, right, top, bottom, bottomLeftUV, topRightUV );
	}

	/// <summary>
	/// Call this between GL.Begin(GL.QUADS) and GL.End. Vertices go bottom-left, top-left,
	/// top-right, bottom-right, each with its matching texture coordinate.
	/// </summary>
	public static void RenderBatchedSprite( float leftExtent, float rightExtent, float topExtent, float bottomExtent, Vector2 bottomLeftUV, Vector2 topRightUV )
	{
		GL.TexCoord2( bottomLeftUV.x, bottomLeftUV.y );
		GL.Vertex3( leftExtent, bottomExtent, 0.0f );
        
		GL.TexCoord2( bottomLeftUV.x, topRightUV.y );
		GL.Vertex3( leftExtent, topExtent, 0.0f );
        
		GL.TexCoord2( topRightUV.x, topRightUV.y );
		GL.Vertex3( rightExtent, topExtent, 0.0f );
        
		GL.TexCoord2( topRightUV.x, bottomLeftUV.y );
		GL.Vertex3( rightExtent, bottomExtent, 0.0f );
	}

	/// <summary>
	/// screenPoint is given as fractions of the screen from 0 to 1, and the bar is centred on it.
	/// On an 800x600 screen, a point of (0.5, 0.5) with scales 0.25 and 0.05 gives a 200x30 bar
	/// with left 300 and bottom 285.
	/// </summary>
	public static void RenderBar( Vector3 screenPoint, float widthScale, float heightScale, float filledProportion )
	{               
		float width = widthScale * Screen.width;
		float height = heightScale * Screen.height;

		float left = screenPoint.x * Screen.width - width/2.0f;
		// The vertical position is scaled by Screen.height.
		float bottom = screenPoint.y * Screen.height - height/2.0f;

		// Red when empty, green when full, and (0.5, 0.5, 0) at half.
		Color rampColor = new Color( (1.0f - filledProportion), filledProportion, 0.0f, 1.0f );
    	GL.Color( rampColor );      
        
		GL.Begin( GL.QUADS );         
	
		GL.Vertex3( left, bottom, 0.0f );
		// Only the filled fraction of the width is drawn solid.
		GL.Vertex3( left + width*filledProportion, bottom, 0.0f );
		GL.Vertex3( left + width*filledProportion, bottom + height, 0.0f );
		GL.Vertex3( left, bottom + height, 0.0f );
        
		GL.End();
		
		GL.Color( Color.white );      
        
		// Four separate line segments outline the full bar.
		GL.Begin( GL.LINES ); 
		
		GL.Vertex3( left, bottom, 0.0f );
		GL.Vertex3( left + width, bottom, 0.0f );

		GL.Vertex3( left + width, bottom, 0.0f );
		GL.Vertex3( left + width, bottom + height, 0.0f );
		
		GL.Vertex3( left + width, bottom + height, 0.0f );
		GL.Vertex3( left, bottom + height, 0.0f );
		
		GL.Vertex3( left, bottom + height, 0.0f );
		GL.Vertex3( left, bottom, 0.0f );
                
		GL.End();
	}	
}
