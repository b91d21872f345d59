using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    /// <summary>
    /// General helpers: JSON, collections, rich-text formatting, UI fades and downloads.
    /// </summary>
    public static class Extensions
    {
        public static T[] GetEnumValues<T>(Type enumType)
        {
            return Enum.GetValues(enumType).Cast<T>().ToArray();
        }

        public static string ToJson(this object obj)
        {
            return JsonUtility.ToJson(obj);
        }

        /// <summary>
        /// Adds the value or overwrites the one already stored under the key.
        /// </summary>
        public static void AddSafely<K, V>(this IDictionary<K, V> dict, K key, V value)
        {
            dict[key] = value;
        }

        public static void AddSafelyInList<K, V>(this IDictionary<K, List<V>> dict, K key, V value)
        {
            dict.GetOrAddList(key).Add(value);
        }

        public static List<V> GetOrAddList<K, V>(this IDictionary<K, List<V>> dict, K key)
        {
            List<V> list;
            if (!dict.TryGetValue(key, out list))
            {
                list = new List<V>();
                dict[key] = list;
            }
            return list;
        }

        /// <summary>
        /// The stored list, or an empty one that is not added to the dictionary.
        /// </summary>
        public static List<V> GetSafely<K, V>(this IDictionary<K, List<V>> dict, K key)
        {
            List<V> list;
            return dict.TryGetValue(key, out list) && list != null ? list : new List<V>();
        }

        /// <summary>
        /// A random element, or the default value for an empty list.
        /// </summary>
        public static T Random<T>(this IList<T> list)
        {
            if (list == null || list.Count == 0)
            {
                return default(T);
            }
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        /// <summary>
        /// A random value from min to max inclusive, rounded to a multiple of multiplier.
        /// </summary>
        public static int Random(this int min, int max, int multiplier)
        {
            return GameExtensions.Random(min, max, multiplier);
        }

        public static int Round(this float value, int multiplier)
        {
            return GameExtensions.Round(value, multiplier);
        }

        public static string ToStringColorize(this object obj, Color color)
        {
            return string.Format("<color=#{0}>{1}</color>", ToHex(color), obj);
        }

        public static string ToStringSized(this string text, float size)
        {
            return string.Format("<size={0}>{1}</size>", size.ToString(CultureInfo.InvariantCulture), text);
        }

        public static string ToStringInvariant(this object obj)
        {
            return Convert.ToString(obj, CultureInfo.InvariantCulture);
        }

        public static Color SetA(this Color color, float a)
        {
            color.a = a;
            return color;
        }

        /// <summary>
        /// A fraction as a whole percent: 0.25 gives 25.
        /// </summary>
        public static int ToPercent(this float value)
        {
            return Mathf.RoundToInt(value * 100f);
        }

        /// <summary>
        /// Word-wraps text into lines of at most maxLength characters; the spaces where lines break
        /// are dropped, and a word longer than a line is cut.
        /// </summary>
        public static List<string> SplitToLines(this string text, int maxLength)
        {
            var lines = new List<string>();
            if (string.IsNullOrEmpty(text) || maxLength <= 0)
            {
                lines.Add(text ?? string.Empty);
                return lines;
            }

            foreach (var paragraph in text.Split('\n'))
            {
                string line = string.Empty;
                foreach (var w in paragraph.Split(' '))
                {
                    string word = w;
                    while (word.Length > maxLength)
                    {
                        if (line.Length > 0)
                        {
                            lines.Add(line);
                            line = string.Empty;
                        }
                        lines.Add(word.Substring(0, maxLength));
                        word = word.Substring(maxLength);
                    }
                    if (line.Length == 0)
                    {
                        line = word;
                    }
                    else if (line.Length + 1 + word.Length <= maxLength)
                    {
                        line += " " + word;
                    }
                    else
                    {
                        lines.Add(line);
                        line = word;
                    }
                }
                lines.Add(line);
            }
            return lines;
        }

        public static IEnumerator SmoothlyShow(this Graphic graphic, float time)
        {
            return Fade(graphic, 1f, time);
        }

        public static IEnumerator SmoothlyHide(this Graphic graphic, float time)
        {
            return Fade(graphic, 0f, time);
        }

        private static IEnumerator Fade(Graphic graphic, float targetAlpha, float time)
        {
            float startAlpha = graphic.color.a;
            float elapsed = 0f;
            while (elapsed < time)
            {
                elapsed += Time.deltaTime;
                graphic.color = graphic.color.SetA(Mathf.Lerp(startAlpha, targetAlpha, elapsed / time));
                yield return null;
            }
            graphic.color = graphic.color.SetA(targetAlpha);
        }

        /// <summary>
        /// Downloads a picture and shows it in the image; on failure the image is left as it was.
        /// </summary>
        public static IEnumerator LoadFromUrl(this RawImage image, string url)
        {
            var www = new WWW(url);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarningFormat("LoadFromUrl {0}: {1}", url, www.error);
                yield break;
            }
            if (image != null)
            {
                image.texture = www.texture;
            }
        }

        private static string ToHex(Color c)
        {
            return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        }

        private static int ToByte(float v)
        {
            return Mathf.Clamp(Mathf.RoundToInt(v * 255f), 0, 255);
        }
    }
}
