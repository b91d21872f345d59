/*
 * Typed wrapper over PlayerPrefs that stores every value as a string. Primitives and strings are
 * written as invariant-culture text, and every other type is written as JsonUtility JSON. GetValue
 * reverses this using the same type test, and it returns the supplied default when the key is
 * missing or holds an empty string.
 */
using System;
using System.Globalization;
using UnityEngine;
using Random = UnityEngine.Random;
 
namespace BAT.Crypto
{
    public static class DataStorage
	{
		public static bool HasKey(string key)
		{
			return PlayerPrefs.HasKey(key);
		}

		public static void DeleteKey(string key)
		{
			PlayerPrefs.DeleteKey(key);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return GetValue<string>(key, defaultValue);
		}

		public static void SetString(string key, string value)
		{
			SetValue<string>(key, value);
		}

		public static bool GetBool(string key, bool defaultValue = false)
		{
			return GetValue<bool>(key, defaultValue);
		}

		public static void SetBool(string key, bool value)
		{
			SetValue<bool>(key, value);
		}

		/// <summary>
		/// An empty stored string is treated the same as a missing key, so a value saved as ""
		/// reads back as defaultValue.
		/// </summary>
		public static T GetValue<T>(string key, T defaultValue = default(T))
		{
			string storedValue = PlayerPrefs.GetString(key, string.Empty);
			if (string.IsNullOrEmpty(storedValue))
			{
				return defaultValue;
			}

			var type = typeof(T);

			if (IsSimpleType(type))
			{
				// Parsed as the invariant text SetValue writes.
				return (T)Convert.ChangeType(storedValue, type, CultureInfo.InvariantCulture);
			}

			return JsonUtility.FromJson<T>(storedValue);
			
		}

		/// <summary>
		/// Types that are neither primitive nor string, such as enums, decimal, DateTime and custom
		/// structs or classes, go through JsonUtility rather than plain text.
		/// </summary>
		public static void SetValue<T>(string key, T value)
		{
			var type = typeof(T);

			string storedString = IsSimpleType(type)
				? value.ToStringInvariant()
				: JsonUtility.ToJson(value);

			PlayerPrefs.SetString(key, storedString);
			
		}

		/// <summary>
		/// IsPrimitive covers bool, char, the integer types, float and double, but not decimal,
		/// DateTime or enums.
		/// </summary>
		private static bool IsSimpleType(Type type)
		{
			return type.IsPrimitive || type == typeof(string);
		}
	}
}
