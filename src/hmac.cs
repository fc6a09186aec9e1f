/*
 * Computes an HMAC-MD5 of a message under a key and returns it as lowercase hex. Both strings are
 * ASCII-encoded, so any non-ASCII character becomes '?' before hashing.
 */
using System.Security.Cryptography;
using System.Text;

public class hmac
{
	public static string MD5(string key, string message)
	{
		ASCIIEncoding encoding = new ASCIIEncoding();
		
	    byte[] keyByte = encoding.GetBytes(key);
	    byte[] messageBytes = encoding.GetBytes(message);
	    HMACMD5 hmacmd5 = new HMACMD5(keyByte);
	
	    byte[] hashmessage = hmacmd5.ComputeHash(messageBytes);
	
	    string hash = ByteToString(hashmessage);
		return hash;
	}

	public static string ByteToString(byte[] buff)
	{
	    StringBuilder sbinary = new StringBuilder();
	    for (int i = 0; i < buff.Length; i++)
	    {
	        // "x2" writes two lowercase hex digits per byte, so a 16-byte MD5 digest becomes 32
	        // characters.
	        sbinary.Append(buff[i].ToString("x2")); // hex format
	    }
	    return (sbinary.ToString());
	}
}
