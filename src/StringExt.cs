/*
 * Converts strings to enum values and formats integers as short readable strings.
 */
using System;
using System.Globalization;
using UnityEngine;
using Object = System.Object;

namespace BAT
{
    public static class StringExt
    {
        public static T ParseToEnum<T>(this string enumStr)
        {
            // Enum.Parse matches names case-sensitively and throws on null, empty or unknown text.
            return (T)Enum.Parse(typeof(T), enumStr);
        }

        public static bool TryParseToEnum<T>(this string strEnum, out T enumValue, bool logError = true)
        {
            // Any exception from parsing is caught, so enumValue falls back to default(T) and the
            // result is false.
            try
            {
                enumValue = strEnum.ParseToEnum<T>();
                return true;
            }
            catch
            {
                enumValue = default(T);
                if (logError)
                    Debug.LogFormat("Can't parse '{0}' to {1}", strEnum, typeof(T));
                return false;
            }
        }

        public static string ToPowerString(this int value)
        { 
            int absValue = Mathf.Abs(value);
                            
            if(absValue < 1000) // no format for nominal numbers
                return absValue.ToString(CultureInfo.InvariantCulture);
            
            // Example: 1500 becomes "1.5k" and 2500000 becomes "2.5M"; invariant culture keeps the
            // dot as separator.
            if(absValue < 1000000)          
                return (absValue/1000f).ToString("F1", CultureInfo.InvariantCulture) + "k";
            
            return (absValue/1000000f).ToString("F1", CultureInfo.InvariantCulture) + "M";
            
        }  
    }
}
