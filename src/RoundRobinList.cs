/*
 * A fixed-size ring buffer. Until it is full, Add and CreateNew fill slots in order. After that
 * they take the oldest slot and advance m_firstIndex, so index 0 always means the oldest entry.
 */
using UnityEngine;

public class RoundRobinList<T>
{
	T[] m_items;
	int m_firstIndex;
	int m_size;
	
	public RoundRobinList(int maxSize)
	{
		m_items = new T[maxSize];
	}
	
	public void Add( T addMe )
	{
		if( m_size < m_items.Length )
		{
			m_items[m_size] = addMe;
			++m_size;
		}
		else
		{
			m_items[m_firstIndex] = addMe;
			// Example: a full buffer of 3 with firstIndex 0 writes to slot 0 and moves firstIndex
			// to 1. this[0] then reads slot 1.
			m_firstIndex = (m_firstIndex + 1) % m_size;
		}
	}
	
	public T this[int i]
	{
		get 
		{ 
			// Taking modulo m_size throws DivideByZeroException while the list is empty.
			int index = (i + m_firstIndex) % m_size;
			return m_items[index]; 
		}
	}
	
	/// <summary>
	/// Writes to the array slot directly, ignoring the rotation.
	/// </summary>
	public void SetRawIndexedItem( int i, T item )
	{
		m_items[i] = item;
	}
	
	public T CreateNew()
	{
		T createMe;
		
		if( m_size < m_items.Length )
		{
			// Returns whatever the slot holds for reuse; a slot never written holds default(T).
			createMe = m_items[m_size];
			++m_size;
		}
		else
		{
			createMe = m_items[m_firstIndex];
			m_firstIndex = (m_firstIndex + 1) % m_size;
		}
		
		return createMe;
	}
	
	public int Count()
	{
		return m_size;
	}
	
	public int MaxSize()
	{
		return m_items.Length;
	}
	
	public T Last()
	{
		return this[m_size-1];
	}
	
	public T First()
	{
		return this[0];
	}
}
