using UnityEngine;

namespace BAT
{
    public static class SData
    {
        /// <summary>
        /// Deep copy through JsonUtility using the runtime type, so a subclass stays a subclass.
        /// Only serialized fields survive; null gives null.
        /// </summary>
        public static T Copy<T>(this T source)
        {
            if (source == null)
            {
                return default(T);
            }
            return (T)JsonUtility.FromJson(JsonUtility.ToJson(source), source.GetType());
        }
    }
}
