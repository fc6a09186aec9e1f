/*
 * A process-wide counter that returns 1, 2, 3 and so on, one value per call.
 */
using UnityEngine;

public class Nonce
{
	private static int g_currentNonce = 1;
	public static int GetNonce()
	{
		return g_currentNonce++;
	}
}
