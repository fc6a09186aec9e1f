/*
 * Stores Vector3 and Quaternion values in a Hashtable as one float per component under consecutive
 * byte keys, and reads them back with the same layout. A writer and a reader must agree on the
 * start key: a vector uses keyStart to keyStart+2, and a quaternion uses keyStart to keyStart+3.
 */
using UnityEngine;
using System.Collections;

public class HashtableUtils 
{
	static Vector3 tempVec;
	
	public static Vector3 GetVectorFromHash(Hashtable hashTable, byte keyStart)
	{
		// Each unboxing cast needs a boxed float under the key; a missing key or any other type
		// throws.
		tempVec.x = (float)hashTable[keyStart];
		tempVec.y = (float)hashTable[(byte)(keyStart + 1)];
		tempVec.z = (float)hashTable[(byte)(keyStart + 2)];
		
		return tempVec;
	}
	
	static Quaternion tempQuat;
	public static Quaternion GetQuatFromHash(Hashtable hashTable, byte keyStart)
	{
		tempQuat.x = (float)hashTable[keyStart];
		tempQuat.y = (float)hashTable[(byte)(keyStart + 1)];
		tempQuat.z = (float)hashTable[(byte)(keyStart + 2)];
		tempQuat.w = (float)hashTable[(byte)(keyStart + 3)];
		
		return tempQuat;
	}
	
	public static void AddVectorToHash(Hashtable hashTable, byte keyStart, Vector3 vector)
	{
		hashTable[keyStart] = vector.x;
		hashTable[(byte)(keyStart + 1)] = vector.y;
		hashTable[(byte)(keyStart + 2)] = vector.z;
	}
	
	public static void AddQuatToHash(Hashtable hashTable, byte keyStart, Quaternion quat)
	{
		hashTable[keyStart] = quat.x;
		hashTable[(byte)(keyStart + 1)] = quat.y;
		hashTable[(byte)(keyStart + 2)] = quat.z;
		hashTable[(byte)(keyStart + 3)] = quat.w;
	}
}
