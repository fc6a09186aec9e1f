/*
 * Tamper-checked number wrappers. Each SetValue draws a fresh Nonce as a key and stores a check
 * value derived from the number. GetValue recomputes the check; on a mismatch it logs an analytics
 * event, zeroes the value, saves the profile and quits. SecureInt also stores the bitwise
 * complement with its own check, and restores the value from it when only the main pair disagrees.
 * Every arithmetic and conversion operator builds a new instance, so each result gets a new key.
 */
using System;
using UnityEngine;

[Serializable]
public class SecureFloat
{	
	float m_value;
	
	public SecureFloat( float i )
	{
		SetValue( i );
	}
	
	float m_hash;
	float m_hashCode;
	
	float GetHash( float val )
	{
		return val * m_hashCode;
	}
	
	public float GetValue()
	{	
		float hash = GetHash( m_value );
		// Compares within a tolerance rather than testing equality; 3e-45 lies just above twice
		// the smallest positive float.
		if( Mathf.Abs(hash - m_hash) > 3e-45f )
		{
			// After logging, SetValue(0) also renews the key and check before the profile is saved
			// and the application quits.
			AnalyticsTracker.Instance().LogEvent("Float Value Hacked", null);

			SetValue(0);
			ProfileManager.Instance().Save(true);
			Application.Quit();
		}
		
		return m_value;
	}
	
	public void SetValue( float value )
	{
		// Example: key 7 and value 2.5 store the check value 17.5.
		m_hashCode = Nonce.GetNonce();
		
		m_hash = GetHash(value);
		m_value = value;	
	}
	
	
	// Overridden stuff from here on in
	public override bool Equals(object obj)
	{
	    if (obj == null)
	        return false;
		
	    SecureFloat secfloat = obj as SecureFloat;
	    if ((object)secfloat == null)
	        return false;
		
		// Both sides go through GetValue, so comparing can trigger tamper handling.
		return GetValue() == secfloat.GetValue();
	}
	
	public bool Equals(SecureFloat p)
	{
	    if ((object)p == null)
	        return false;
	
		return GetValue() == p.GetValue();
	}	
	
	public override int GetHashCode()
    {
        // Reads the raw field, so no tamper check runs here or in ToString.
        return m_value.GetHashCode();
    }
	
	public override string ToString()
	{
		return m_value.ToString();
	}
	
   	/// <summary>
   	/// A null SecureFloat throws here, whereas SecureInt's conversion returns 0 for null.
   	/// </summary>
   	public static implicit operator float(SecureFloat secure)
	{
		return secure.GetValue();
	}
	
	public static implicit operator SecureFloat( float i )
	{
		return new SecureFloat(i);
	}
	
	
	public static SecureFloat operator -(SecureFloat secure, float i)
	{
		return new SecureFloat( secure.GetValue() - i );
	}
	
	public static SecureFloat operator -(float i, SecureFloat secure)
	{
		return new SecureFloat( i - secure.GetValue() );
	}

	/// <summary>
	/// Returns a new instance; C# assigns it back to the operand variable.
	/// </summary>
	public static SecureFloat operator --( SecureFloat i)
	{
		return new SecureFloat( i.GetValue() - 1.0f ) ;
	}
	
	
	public static SecureFloat operator +(SecureFloat secure, float i)
	{
		return new SecureFloat( secure.GetValue() + i );
	}
	
	public static SecureFloat operator +(float i, SecureFloat secure)
	{
		return new SecureFloat( i + secure.GetValue() );
	}
	
	public static SecureFloat operator ++( SecureFloat i)
	{
		return new SecureFloat( i.GetValue() + 1.0f );
	}
	
	
	
	

	/// <summary>
	/// Only mixed comparisons with float are overloaded, so two SecureFloat operands compared with
	/// == compare by reference.
	/// </summary>
	public static bool operator ==(SecureFloat secure, float i)
	{
		return secure.GetValue() == i;
	}
	
	public static bool operator !=(SecureFloat secure, float i)
	{
		return secure.GetValue() != i;
	}

	public static bool operator ==(float i, SecureFloat secure)
	{
		return i == secure.GetValue();
	}

	public static bool operator !=(float i, SecureFloat secure)
	{
		return i != secure.GetValue();
	}
}





[Serializable]
public class SecureInt
{	
	int m_value;
	
	public SecureInt( int i )
	{
		SetValue( i );
	}
	
	int m_hash;
	int m_hashCode;
	int m_reverse;
	int m_reverseHash;
	
	string m_id = string.Empty;
	
	int GetHash( int val )
	{
		// XOR with the key. For example, key 5 and value 12 give 12 ^ 5 = 9.
		return val ^ m_hashCode;
	}
	
	public int GetValue()
	{	
		int hash = GetHash( m_value );
		if( hash != m_hash )
		{
			// try reverse
			int secondaryHash = GetHash( m_reverse );
			// If the value's check fails but the complement's check holds, the complement is taken
			// as correct.
			if( secondaryHash == m_reverseHash )
			{
				// Complementing again recovers the value, e.g. m_reverse -13 gives 12. SetValue
				// also draws a new key.
				SetValue(~m_reverse);
			}
			else
			{
				AnalyticsTracker.Instance().LogEvent("Value Hacked", null);
				SetValue(0);
				ProfileManager.Instance().Save(false);
				Application.Quit();
			}
		}
		
		return m_value;
	}
	
	public void SetValue( int value )
	{		
		m_hashCode = Nonce.GetNonce();
		
		m_hash = GetHash(value);
		m_value = value;
		
		m_reverse = ~m_value;
		m_reverseHash = GetHash(m_reverse);
	}
		
	
	// Overridden stuff from here on in
	public override bool Equals(object obj)
	{
	    if (obj == null)
	        return false;
		
	    SecureInt secint = obj as SecureInt;
	    if ((object)secint == null)
	        return false;
		
		return GetValue() == secint.GetValue();
	}
	
	public bool Equals(SecureInt p)
	{
	    if ((object)p == null)
	        return false;
	
		return GetValue() == p.GetValue();
	}	
	
	public override int GetHashCode()
    {
        return m_value.GetHashCode();
    }
	
	public override string ToString()
	{
		return m_value.ToString();
	}
	
	/// <summary>
	/// A null reference converts to 0 instead of throwing.
	/// </summary>
	public static implicit operator int(SecureInt secure)
	{
		if( !ReferenceEquals(secure, null) )
		{
			return secure.GetValue();
		}
		
		return 0;
	}
	
	public static implicit operator SecureInt( int i )
	{
		return new SecureInt(i);
	}
	
	
	public static SecureInt operator -(SecureInt secure, int i)
	{
		return new SecureInt( secure.GetValue() - i );
	}
	
	public static SecureInt operator -(int i, SecureInt secure)
	{
		return new SecureInt( i - secure.GetValue() );
	}

	public static SecureInt operator --( SecureInt i)
	{
		return new SecureInt( i.GetValue()-1) ;
	}
	
	
	public static SecureInt operator +(SecureInt secure, int i)
	{
		return new SecureInt( secure.GetValue() + i );
	}
	
	public static SecureInt operator +(int i, SecureInt secure)
	{
		return new SecureInt( i + secure.GetValue() );
	}
	
	public static SecureInt operator ++( SecureInt i)
	{
		return new SecureInt( i.GetValue()+1) ;
	}
	
	
	
	

	/// <summary>
	/// Only mixed comparisons with int are overloaded, so two SecureInt operands compared with ==
	/// compare by reference.
	/// </summary>
	public static bool operator ==(SecureInt secure, int i)
	{
		return secure.GetValue() == i;
	}
	
	public static bool operator !=(SecureInt secure, int i)
	{
		return secure.GetValue() != i;
	}

	public static bool operator ==(int i, SecureInt secure)
	{
		return i == secure.GetValue();
	}

	public static bool operator !=(int i, SecureInt secure)
	{
		return i != secure.GetValue();
	}
}
