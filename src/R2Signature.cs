using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Text;

using System.Security.Cryptography;

/// <summary>
/// Builds a canonical string of the request payload and hashes it with a fixed nine-character salt.
/// </summary>
public class R2Signature {

	// Calculate a signature for a request
	public static string GetSig(Hashtable table) {
		string sig_base = BuildSigBase(table);

		return GetSigFast(sig_base);
	}

	// Calculate a signature for a request
	public static string GetSigV3(string urlPath, Hashtable table) {
		// V3 prefixes the URL path and passes salt and base to hmac.MD5 instead of appending the
		// salt to the base.
		string sig_base = urlPath + BuildSigBase(table);
		
		string salt = string.Empty;
		for(int i=0;i<9;++i) {
			salt += GetSuffix(i);
		}
		
		return hmac.MD5(salt, sig_base);
	}
	
	//get a signature for a request
	// - append the salt to the sig_base and hash it
	public static string GetSigFast(string sig_base) {
		
		for(int i=0;i<9;++i) {
			sig_base += GetSuffix(i);	
		}
		
		return Md5Sum(sig_base);
	}
	
	//Passed a Hashtable, Array, String, Boolean or Int
	//returns string given a value
	public static string BuildSigBase(object value) {
		// Keys are sorted and joined recursively as key followed by value, with booleans
		// lower-cased. For example, {"b":1,"a":{"y":true,"x":"q"}} gives "axqytrueb1". A null
		// value throws on ToString.
		string sigBase = string.Empty;
		
		//hash too look in field order
		if(value is Hashtable) {			
			Hashtable hash = value as Hashtable;
			
			//Get the keys and sort them
			string[] fieldNames = new string[hash.Keys.Count];
            // Non-string keys make this copy throw.
            hash.Keys.CopyTo(fieldNames, 0);
			Array.Sort(fieldNames);

			//append all the hashes entries
			foreach (string fieldName in fieldNames) {
					sigBase += fieldName + BuildSigBase(hash[fieldName]);
			}
		} else if (value is Array) {
			//sort the array
			Array arr = value as Array;
			// Sorts the caller's array in place.
			Array.Sort(arr);
			foreach (object o in arr) {
				sigBase += o.ToString();
			}
			
		} else if (value is Boolean) {
				sigBase += value.ToString().ToLower();
		} else {
			sigBase += value.ToString();
		}
		
		return sigBase;
	}
	
	//Get md5 sum of a string
	public static string Md5Sum(string input) {         
		System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(input);
		byte[] hash = md5.ComputeHash(bytes);
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		for (int i = 0; i < hash.Length; i++)
		{
				// Lower-case hex with two digits per byte, so the result is always 32 characters.
				sb.Append(hash[i].ToString("x2"));
		}
		return sb.ToString();
	}
	
	/// <summary>
	/// i must be 0 to 8. Any other value throws.
	/// </summary>
	private static char GetSuffix(int i) {
		char[] indexes = {'S','A','L','T','_','H','E','R','E'};
		return (char)(indexes[i] - i);
	}
}
