using UnityEngine;
using System;

public class NGUIUtils : MonoBehaviour
{
	private const float SECONDS_IN_MINUTE = 60f;
	private const float SECONDS_IN_HOUR = 60f * SECONDS_IN_MINUTE;
	
	/// <summary>
	/// With false the GameObject stays active, but its collider and every sliced sprite and label
	/// are turned off, including those on inactive children.
	/// </summary>
	public static void ActivateButton( Transform button, bool toggle )
	{
		if( toggle )
		{
			GameObjectUtils.SetActiveRecursively(button.gameObject, true);
		}
		
		button.collider.enabled = toggle;
		
		UISlicedSprite[] sprites = button.GetComponentsInChildren<UISlicedSprite>(true);
		foreach (UISlicedSprite s in sprites)
		{
			s.enabled = toggle;
		}
		
		UILabel[] labels = button.GetComponentsInChildren<UILabel>(true);
		foreach (UILabel l in labels)
		{
			l.enabled = toggle;
		}
	}
	
	//convert number of seconds into 08:59:59 format (hours:minutes:seconds)
	//always displays hours (50 minutes would be 00:50:00)
	//if 0 or less then will display "Done!" or passed in string.
	public static string GetNiceTime(float seconds, String negativeString = "Done!")
	{
		//if 0 or less then item is ready ("Done!")
		if (seconds <= 0)
		{
			return negativeString;
		}
		
		//get hours
		int hours = Mathf.FloorToInt(seconds / SECONDS_IN_HOUR);
		// For example, 3725.5 s gives 1 hour with 125.5 s left, then 2 minutes and 5 s, so
		// "01:02:05". Hours above 99 print with more digits.
		seconds -= hours * (SECONDS_IN_HOUR);
		
		//get minutes
		int minutes = Mathf.FloorToInt(seconds / SECONDS_IN_MINUTE);
		seconds -= minutes * SECONDS_IN_MINUTE;
		
		//get seconds
		seconds = Mathf.FloorToInt(seconds);
		
		return(String.Format("{0:00}:{1:00}:{2:00}",hours,minutes,seconds));
	}
	
	//convert number of seconds into 08:59 format (hours:minutes)
	//always displays hours (50 minutes would be 00:50)
	//if 0 or less then will display "Done!" or passed in string.
	public static string GetNiceTimeHoursMinutes(float seconds, String negativeString)
	{
		//if 0 or less then item is ready ("Done!")
		if (seconds <= 0)
		{
			return negativeString;
		}
		
		//get hours
		int hours = Mathf.FloorToInt(seconds / SECONDS_IN_HOUR);
		// Minutes are floored, so 119 s shows "00:01".
		seconds -= hours * (SECONDS_IN_HOUR);
		
		//get minutes
		int minutes = Mathf.FloorToInt(seconds / SECONDS_IN_MINUTE);
		
		return(String.Format("{0:00}:{1:00}",hours,minutes));
	}
	
	/// <summary>
	/// Puts a comma every three digits counting from the right, so 1234567 becomes "1,234,567".
	/// </summary>
	public static string GetNiceNumber(long num)
	{
		string numString = num.ToString();
		int length = numString.Length;
		
		for(int i = length-3; i > 0; i -= 3)
		{
			numString = numString.Insert(i, ",");		
		}
		
		return numString;
	}

	/// <summary>
	/// Credits are counted in thousands, so 1500 becomes "1,500,000".
	/// </summary>
	public static string GetNiceCredits(int credits)
	{
		return GetNiceNumber(credits) + ",000";
	}
	
	/// <summary>
	/// Uses the same grouping with a K suffix, so 1500 becomes "1,500K".
	/// </summary>
	public static string GetNiceCreditsInThousands(int credits)
	{
		string numString = credits.ToString();
		int length = numString.Length;
		
		for(int i = length - 3; i > 0; i -= 3)
		{
			numString = numString.Insert(i, ",");	
		}
		
		return numString + "K";
	}

	/// <summary>
	/// The 4-20 check sends 11, 12 and 13 to "th". For example, 112 gives "th", 101 gives "st" and
	/// 22 gives "nd".
	/// </summary>
	public static String GetSuffixForNumber(int integer)
	{
		int lastTwoDigits = integer % 100;

		if(lastTwoDigits > 3 && lastTwoDigits < 21)
			return "th";
			
		int lastDigit = lastTwoDigits % 10;
		switch(lastDigit)
		{
		case 1:
			return "st";
		case 2:
			return "nd";
		case 3:
			return "rd";
		default:
			return "th";
		}
	}




}
