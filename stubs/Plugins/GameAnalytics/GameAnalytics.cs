// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): sends nothing; records calls in the Debug log.
using UnityEngine;

namespace GameAnalyticsSDK
{
	public enum GAGender
	{
		Undefined = 0,
		male = 1,
		female = 2
	}

	public class GameAnalytics
	{
		public static void Initialize()
		{
			Debug.Log("GameAnalytics initialized");
		}

		/// <summary>
		/// Any name is logged here; the real SDK checks the event id's format and drops invalid
		/// ones.
		/// </summary>
		public static void NewDesignEvent(string eventName)
		{
			Debug.Log("GameAnalytics design event: " + eventName);
		}

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			Debug.Log("GameAnalytics design event: " + eventName + " = " + eventValue);
		}

		public static void SetCustomId(string customId)
		{
			Debug.Log("GameAnalytics custom id: " + customId);
		}

		public static void SetGender(GAGender gender)
		{
			Debug.Log("GameAnalytics gender: " + gender);
		}

		public static void SetBirthYear(int birthYear)
		{
			Debug.Log("GameAnalytics birth year: " + birthYear);
		}
	}
}
