/*
 * Toggles GameObjects, particle emitters and renderers held in three inspector-filled arrays, each
 * method taking the int index of one element; an index past an array's end throws
 * IndexOutOfRangeException.
 */
using UnityEngine;

class AnimationTools : MonoBehaviour
{
	public GameObject[] m_gameObjects;
	public ParticleEmitter[] m_emitters;
	public Renderer[] m_renderers;
	
	/// <summary>
	/// Null slots in m_gameObjects are skipped; the emitter and renderer methods have no such
	/// check.
	/// </summary>
	public void EnableGameObject(int objectElementNum)
	{
		if (m_gameObjects[objectElementNum] == null)
		{
			return;
		}
		
		GameObjectUtils.SetActiveRecursively(m_gameObjects[objectElementNum], true);
	}
	
	public void DisableGameObject(int objectElementNum)
	{
		if (m_gameObjects[objectElementNum] == null)
		{
			return;
		}
		
		GameObjectUtils.SetActiveRecursively(m_gameObjects[objectElementNum], false);
	}
	
	public void StartEmitting(int objectElementNum)
	{
		m_emitters[objectElementNum].emit = true;
	}
	
	public void StopEmitting(int objectElementNum)
	{
		m_emitters[objectElementNum].emit = false;
	}
	
	public void EnableRenderer(int objectElementNum)
	{
		m_renderers[objectElementNum].enabled = true;
	}
	
	public void DisableRenderer(int objectElementNum)
	{
		m_renderers[objectElementNum].enabled = false;
	}
	
	public void LoadLevel(string levelName)
	{
		// Only logs an error; no level is loaded.
		Debug.LogError("PAT: deprecated");
	}
}
