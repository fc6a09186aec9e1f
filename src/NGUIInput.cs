/*
 * Keeps a static table of up to four simulated touches. Callers feed it through OnPress, OnDrag
 * and OnUnpress, and read it back through touchCount and GetTouch in the style of Unity's Input
 * touches. Each touch id owns its own slot. EndFrame should run once per frame after reading, so
 * that a Began phase lasts one frame and an ended touch frees its slot.
 */
using UnityEngine;

public class NGUIInput
{
	public struct Touch
	{
		public int fingerId ;
		public TouchPhase phase;
		public Vector2 position;
	};
	
	private enum eTouchState
	{
		PRESS = 0,
		DRAG = 1,
		UNPRESS = 2,
		
		IDLE = 3
	}
	
	
	private const int MAX_TOUCHES = 4;
	/// <summary>
	/// Indexed by touch id; IDLE marks a free slot, which both touchCount and GetTouch skip.
	/// </summary>
	private static eTouchState[] m_touchStates = { eTouchState.IDLE, eTouchState.IDLE, eTouchState.IDLE, eTouchState.IDLE };
	private static Touch[] m_touches = new Touch[MAX_TOUCHES];
	
	//API
	public static int touchCount
	{
		get
		{
			int count = 0;
			for (int i = 0; i < MAX_TOUCHES; ++i)
			{
				if (m_touchStates[i] == eTouchState.IDLE)
					continue;
				
				count++;
			}
			
			return count;
		}
	}
	
	public static Touch GetTouch( int index )
	{
		for (int i = 0; i < MAX_TOUCHES; ++i)
		{
			if (m_touchStates[i] == eTouchState.IDLE)
				continue;
			
			// Counts down across non-idle slots only: with slots 2 and 3 active, index 0 returns
			// slot 2 and index 1 returns slot 3.
			if( index-- == 0 )
				return m_touches[i];
		}
		
		// An index past the active touches logs an error and returns whatever is stored in slot 0.
		Debug.LogError( "GetTouch index out of range" );
		return m_touches[0];
	}




	//==================================
	//fake functions to "Input" to NGUI
	//==================================
	public static void EndFrame()
	{
		for (int i = 0; i < MAX_TOUCHES; ++i)
		{
			// UNPRESS slots become IDLE, and a press that has not been dragged moves from Began to
			// Stationary.
			if( m_touchStates[i] == eTouchState.UNPRESS )
				m_touchStates[i] = eTouchState.IDLE;
			else if( m_touchStates[i] == eTouchState.PRESS && m_touches[i].phase == TouchPhase.Began )
				m_touches[i].phase = TouchPhase.Stationary;
		}
	}
	
	
	public static void OnPress( int touchID, Vector2 position )
	{
		// Ids of 4 or more are ignored.
		if( touchID < MAX_TOUCHES )
		{
			m_touchStates[touchID] = eTouchState.PRESS;
			
			m_touches[touchID].fingerId = touchID;
			m_touches[touchID].phase = TouchPhase.Began;
			m_touches[touchID].position = position;
		}
	}
	
	public static void OnDrag( int touchID, Vector2 position )
	{
		if( touchID < MAX_TOUCHES )
		{
			// A drag on a slot that was never pressed, or was already released, is dropped.
			if( m_touchStates[touchID] == eTouchState.PRESS || 
				m_touchStates[touchID] == eTouchState.DRAG  )
			{
				m_touchStates[touchID] = eTouchState.DRAG;
				
				m_touches[touchID].fingerId = touchID;
				if( m_touches[touchID].position != position )
				{
					m_touches[touchID].phase = TouchPhase.Moved;
					m_touches[touchID].position = position;
				}
				else
				{
					m_touches[touchID].phase = TouchPhase.Stationary;
				}
			}
		}
	}
	
	public static void OnUnpress( int touchID, Vector2 position )
	{
		if( touchID < MAX_TOUCHES )
		{
			m_touchStates[touchID] = eTouchState.UNPRESS;
			
			m_touches[touchID].fingerId = touchID;
			m_touches[touchID].phase = TouchPhase.Ended;
			m_touches[touchID].position = position;
		}
	}
}
