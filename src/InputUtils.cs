/*
 * Projects screen points, such as the mouse position, onto the world plane y = 0 by casting a ray
 * from the main camera.
 */
using UnityEngine;

public class InputUtils 
{	
	private static Vector3 tempVec = Vector3.zero;
	
	public static Vector3 GetMousePositionOnXZPlane()
	{
		return GetScreenPositionOnXZPlane(Input.mousePosition);
	}
	
	public static Vector3 GetScreenPositionOnXZPlane(Vector2 position)
	{
		tempVec.x = position.x;
		tempVec.y = position.y;
		return GetScreenPositionOnXZPlane(tempVec);
	}
		
	public static Vector3 GetScreenPositionOnXZPlane(Vector3 screenPosition)
	{
		Ray screenPositionRay = Camera.main.ScreenPointToRay(screenPosition);
		// Distance along the ray to reach y = 0. For example, origin y 10 and direction y -0.5
		// give 20.
		float length = Mathf.Abs(screenPositionRay.origin.y / screenPositionRay.direction.y);
        Vector3 positonOnPlane = screenPositionRay.GetPoint(length);
		
        return positonOnPlane;
	}
}
