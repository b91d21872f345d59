/*
 * Integer helpers for percentages and for rounding values, including random ones, to multiples.
 */
using System;
using UnityEngine;

namespace BAT
{
    public static class GameExtensions
    {
        public static int PercentOfValue(this int value, int percent)
        {
            // Float division then truncation toward zero: 7 percent of 50 is 3.5, returned as 3.
            return (int) (value * percent / 100f);
        }

        public static int AddPercentOfValue(this int value, int percent)
        {
            return value + PercentOfValue(value, percent);
        }

        public static int Round(float value, int multiplier)
        {
            var result = Mathf.RoundToInt(value/multiplier);
            result *= multiplier;
            return result;
        }

        public static int RoundAndClamp(float value, int min, int max, int multiplier)
        {
            return Mathf.Clamp(Round(value, multiplier), min, max);
        }

        public static int Random(int min, int max, int multiplier)
        {
            // Int Range excludes its upper bound, hence max + 1. Rounding can leave the range: min
            // 10, max 95, multiplier 10 and a roll of 95 round to 100, clamped back to 95.
            var amount = UnityEngine.Random.Range(min, max + 1);
            return RoundAndClamp(amount, min, max, multiplier);
        }
    }
}
