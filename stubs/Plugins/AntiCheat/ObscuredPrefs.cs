// Stand-in for Anti-Cheat Toolkit's ObscuredPrefs: plain values in UnityEngine.PlayerPrefs under the same key (long as a decimal string, bool as int 0/1).
using System.Globalization;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// Plain keys and values here; Anti-Cheat Toolkit encrypts both before storing them.
	/// </summary>
	public static class ObscuredPrefs
	{
		public static int GetInt(string key, int defaultValue)
		{
			return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key, defaultValue) : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
		}

		public static long GetLong(string key, long defaultValue)
		{
			long value;
			if (PlayerPrefs.HasKey(key) && long.TryParse(PlayerPrefs.GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			return defaultValue;
		}

		public static void SetLong(string key, long value)
		{
			PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static string GetString(string key, string defaultValue)
		{
			return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key, defaultValue) : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
		}

		public static bool GetBool(string key, bool defaultValue)
		{
			return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0 : defaultValue;
		}

		public static void SetBool(string key, bool value)
		{
			PlayerPrefs.SetInt(key, value ? 1 : 0);
		}
	}
}
