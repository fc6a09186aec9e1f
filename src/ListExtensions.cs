/*
 * List helpers for picking items at random, popping the front item and sorting by a derived key.
 */
using System.Collections.Generic;
using System;

public static class ListExtensions  
{  
    public static T PopRandomElement<T>(this List<T> list)
	{
	   // The integer Random.Range excludes its upper bound, so the index falls in 0 to Count-1. On
	   // an empty list, list[index] throws.
	   int index = UnityEngine.Random.Range(0, list.Count);
	   T element = list[index];
	   list.RemoveAt(index);
	   return element;
	}
	
	public static T GetRandomElement<T>(this List<T> list)
	{
	   int index = UnityEngine.Random.Range(0, list.Count);
	   return list[index];
	}
	
	public static T PopFront<T>(this List<T> list)
	{
	   // RemoveAt(0) shifts every remaining element down one place, and an empty list throws.
	   T element = list[0];
	   list.RemoveAt(0);
	   return element;
	}
	
	public static void SortAscending<T>(this List<T> list, Func<T, IComparable> valueFunc)
	{
		// valueFunc is called twice per comparison. List.Sort is not stable, so items with equal
		// keys may change order.
		list.Sort(delegate(T a, T b)
	    {
	    	return valueFunc(a).CompareTo( valueFunc(b) );
	    });
	}
	
	public static void SortDescending<T>(this List<T> list, Func<T, IComparable> valueFunc)
	{
		list.Sort(delegate(T a, T b)
	    {
	    	// Swapping the operands reverses the order.
	    	return valueFunc(b).CompareTo( valueFunc(a) );
	    });
	}
}
