using System;
using System.Collections.Generic;
using BAT.Backend;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// The shop page of the "metaShop" config: boosters and currency packs from the config, and a
    /// daily equipment offer drawn from the config's pool. The offer is kept in the player's profile
    /// (LastShopEquipments, so bought-out slots stay locked) and drawn anew each server day.
    /// </summary>
    public class MetaShopManager : Singleton<MetaShopManager>, IConfigManager
    {
        [Serializable]
        public class sMetaShopManager : ISData
        {
            public List<sShopSlot> boosters = new List<sShopSlot>();
            public List<sShopSlot> softCurrencies = new List<sShopSlot>();
            public List<sShopSlot> hardCurrencies = new List<sShopSlot>();
            /// <summary>
            /// Shop item ids of the equipment that may be offered.
            /// </summary>
            public List<string> equipmentPool = new List<string>();
            public int equipmentSlots = 6;
            /// <summary>
            /// Stock of each offered slot; buying takes the shop item's amount from it.
            /// </summary>
            public int equipmentAmount = 1;
        }

        [SerializeField] sMetaShopManager sData;
        private readonly sShop _shop = new sShop();
        private DateTime _nextCheck = DateTime.MinValue;

        /// <summary>
        /// Raised when a new day's equipment offer replaces the old one.
        /// </summary>
        public event Action<sShop> DataUpdated;

        public string ConfigName => "metaShop";
        public Type DataType => typeof(sMetaShopManager);

        public object SaveToConfig() { return sData; }

        /// <summary>
        /// Runs before the player profile exists, so the offer is only checked later.
        /// </summary>
        public void Init(object data)
        {
            sData = SData.Copy(data as sMetaShopManager);
            _nextCheck = DateTime.MinValue;
        }

        public sShop Data
        {
            get
            {
                if (sData == null)
                {
                    return _shop;
                }
                CheckEquipments();
                _shop.equipments = PlayerManager.Instance.LastShopEquipments ?? new List<sShopSlot>();
                _shop.boosters = sData.boosters;
                _shop.softCurrencies = sData.softCurrencies;
                _shop.hardCurrencies = sData.hardCurrencies;
                return _shop;
            }
        }

        private void Update()
        {
            if (sData == null || !PlayerManager.Instance.IsInited)
            {
                return;
            }
            if (BackendManager.Instance.CurrentServerTime >= _nextCheck && CheckEquipments())
            {
                DataUpdated?.Invoke(Data);
            }
        }

        /// <summary>
        /// Draws a new offer when the stored one is from an earlier server day, or is missing
        /// while the pool has items. Returns whether it did.
        /// </summary>
        private bool CheckEquipments()
        {
            var player = PlayerManager.Instance;
            _nextCheck = BackendManager.Instance.NextServerDay;
            var today = _nextCheck.AddDays(-1);

            var current = player.LastShopEquipments;
            bool isOld = player.UpdateShopTime < today;
            bool isMissing = (current == null || current.Count == 0) && sData.equipmentPool.Count > 0;
            if (!isOld && !isMissing)
            {
                return false;
            }

            player.LastShopEquipments = DrawEquipments();
            return true;
        }

        /// <summary>
        /// Distinct ids picked at random from the pool, up to equipmentSlots of them.
        /// </summary>
        private List<sShopSlot> DrawEquipments()
        {
            var pool = new List<string>(sData.equipmentPool);
            var slots = new List<sShopSlot>();
            for (int i = 0; i < sData.equipmentSlots && pool.Count > 0; i++)
            {
                int idx = UnityEngine.Random.Range(0, pool.Count);
                slots.Add(new sShopSlot { shopItemId = pool[idx], amount = sData.equipmentAmount });
                pool.RemoveAt(idx);
            }
            return slots;
        }
    }
}
