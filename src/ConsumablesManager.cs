/*
 * Holds the consumable list loaded from the "consumables" config and looks entries up by dataId.
 * Lookups hand out a copy on which Init has been run, never the stored entry itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// The consumable catalogue.
    /// </summary>
    public class ConsumablesManager : Singleton<ConsumablesManager>, IConfigManager
    {
        [Serializable]
        public class sConsumablesManager : ISData
        {
            public List<sConsumable> consumables = new List<sConsumable>();
        }

        [SerializeField] sConsumablesManager sData;

        public object SaveToConfig() { return sData; }
        public void Init(object data) { sData = data as sConsumablesManager; }

        public string ConfigName => "consumables";
        public Type DataType => typeof(sConsumablesManager);

        /// <summary>
        /// A copy with its parts built (Init runs on the copy), or null for an unknown id.
        /// </summary>
        public sConsumable GetConsumable(string dataId)
        {
            // If ids repeat, the first matching entry wins.
            var data = sData.consumables.FirstOrDefault(x => x.dataId == dataId);
            if (data == null)
            {
                Debug.LogWarning($"{ConfigName}: no consumable \"{dataId}\"");
                return null;
            }
            var consumable = SData.Copy(data);
            consumable.Init();
            return consumable;
        }

        public IEnumerable<string> GetAllIds()
        {
            // The ids are produced lazily, in catalogue order, duplicates included.
            return sData.consumables.Select(x => x.dataId);
        }

        public bool IsExists(string dataId)
        {
            return sData.consumables.Exists(x => x.dataId == dataId);
        }
    }
}
