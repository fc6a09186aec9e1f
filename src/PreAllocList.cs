/*
 * An object pool with a fixed number of instances. The constructor creates maxSize objects up
 * front. CreateNew moves one from the cache to the live list, and RemoveAt moves it back, so
 * objects are reused rather than allocated again.
 */
using UnityEngine;
using System.Collections.Generic;

public class PreAllocList<T> where T : new()
{
	List<T> m_list;
	List<T> m_cache;
	
	public T this[int i]
	{
		get { return m_list[i]; }
	}
	
	public PreAllocList(int maxSize)
	{
		m_list = new List<T>(maxSize);
		m_cache = new List<T>(maxSize);
		for(int i = 0; i < maxSize; ++i)
			m_cache.Add( new T() );
	}

	public T CreateNew()
	{
		// Throws once all maxSize objects are live, because the cache is then empty.
		T ret = m_cache[0];
		
		m_cache.RemoveAt(0);
		
		m_list.Add(ret);
		
		return ret;
	}
	
	public void RemoveAt(int i)
	{
		T item = m_list[i];
		
		m_list.RemoveAt(i);
		
		m_cache.Add(item);
	}
	
	/// <summary>
	/// Swaps entry i with the last live entry; the other live entries keep their places.
	/// </summary>
	public void MoveToEnd(int i)
	{
		int lastIndex = Count - 1;
		
		T item = m_list[i];
		m_list[i] = m_list[lastIndex];
		m_list[lastIndex] = item;
	}
	
	public int Count { get { return m_list.Count; } }
	public int Capacity() { return m_list.Count; }
}
