/*
 * Static label helpers for a time value given in seconds; non-positive input yields an empty
 * string.
 */
using System;
using UnityEngine;

public class TimeFormat : MonoBehaviour
{

    public static string GetTimeForLabel(double oldtime)
    {
        string result = string.Empty;

        if (oldtime <= 0d)
        {
            return string.Empty;
        }

        DateTime epoch;
        epoch = DateTime.MinValue.AddSeconds(oldtime);

       return result;
    }

    /// <summary>
    /// Widens to double and shares the same handling.
    /// </summary>
    public static string GetTimeForLabel(int oldtime)
    {
        return GetTimeForLabel((double)oldtime);
    }

    
}
