using BAT.Crypto;

namespace BAT
{
    /// <summary>
    /// Local key/value store for saved objects (caches, config snapshots): simple values as text,
    /// others as JSON. Setting null removes the key.
    /// </summary>
    public class DataManager : Singleton<DataManager>
    {
        public T GetValue<T>(string key, T defaultValue)
        {
            return DataStorage.GetValue(key, defaultValue);
        }

        public void SetValue<T>(string key, T value)
        {
            if (value == null)
            {
                DataStorage.DeleteKey(key);
                return;
            }
            DataStorage.SetValue(key, value);
        }
    }
}
