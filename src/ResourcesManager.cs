/*
 * Maps data ids to view ids from a loaded config table and loads the named assets through
 * ContentLoader. Init hands the config object to SetData, which stores the result of SData.Copy;
 * SaveToConfig returns what is stored. Plain lookups search resourcesIds. Parameter lookups search
 * paramResourcesIds and pick a view by parameter, falling back to defaultViewId. The getters put a
 * folder prefix such as EQUIP or SPELLS in front of the view id before loading; an unknown data id
 * logs an error and yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT
{
    [Serializable]
    public class sParamResourcePair
    {
        public string dataId;
        public string defaultViewId;
        public List<sParamPair> views = new List<sParamPair>();
    }

    [Serializable]
    public class sParamPair
    {
        public string parameter;
        public string viewId;
    }

    public class ResourcesManager : Singleton<ResourcesManager>, IConfigManager
    {
        [Serializable]
        public class sResourceManager : ISData
        {
            public List<sResourcePair> resourcesIds = new List<sResourcePair>();
            public List<sParamResourcePair> paramResourcesIds = new List<sParamResourcePair>();
        }

        sResourceManager sData;

        public object SaveToConfig() { return sData; }
        public void Init(object data) { SetData(data); }

        public void SetData(object data)
        {
            var d = data as sResourceManager;
            sData = SData.Copy(d);
        }

        public string ConfigName => "resourcesIds";
        public Type DataType => typeof(sResourceManager);

        /// <summary>
        /// Each prefix ends in a slash, so the load path is the prefix followed directly by the
        /// view id, e.g. "Spells/" + "fire" = "Spells/fire".
        /// </summary>
        public const string EQUIP = "Equipments/";
        public const string SPELLS = "Spells/";
        public const string QUEST_ITEMS = "QuestItems/";
        public const string CONSUMABLES = "Consumables/";

        public sResourcePair GetResourceData(string dataId)
        {
            // On duplicate data ids, FirstOrDefault returns the first entry and later duplicates
            // are never reached.
            var idData = sData.resourcesIds.FirstOrDefault(x => x.dataId == dataId);
            if (idData == null)
            {
                Debug.LogError($"\"{ConfigName}.json\", no key-value pair with id: {dataId}");
                return null;
            }
            return idData;
        }

        public sParamResourcePair GetParamResourcePair(string dataId)
        {
            var res = sData.paramResourcesIds.FirstOrDefault(x => x.dataId == dataId);
            if (res == null)
            {
                Debug.LogError($"\"{ConfigName}.json\", no key-value pair with id: {dataId}");
                return null;
            }
            return res;
        }

        public Sprite GetSpriteByViewId(string viewId, string folderPrefix = null)
        {
            Sprite sp;
            // A null or empty prefix loads the view id as it stands.
            if (string.IsNullOrEmpty(folderPrefix))
                sp = ContentLoader.Instance.Load<Sprite>(viewId, null);
            else
                sp = ContentLoader.Instance.Load<Sprite>(folderPrefix + viewId, null);
            if (sp == null)
                Debug.LogWarningFormat(string.Format("\"{0}.json\", no sprite for viewId: \"{1}\"", ConfigName, viewId));
            return sp;
        }

        public Sprite GetSprite(string dataId, string folderPrefix = null)
        {
            var resourceData = GetResourceData(dataId);
            if (resourceData == null)
                return null;
            return GetSpriteByViewId(resourceData.viewId, folderPrefix);
        }

        public Sprite GetEquipSprite(string dataId, string charClass)
        {
            // A non-weapon ignores the character class. The empty parameter then matches only a
            // views entry whose parameter is also empty; otherwise defaultViewId is used.
            if (!Singleton<ItemsManager>.Instance.IsWeapon(dataId))
                charClass = string.Empty;
            return GetParamObject<Sprite>(dataId, charClass, EQUIP);
        }

        public Sprite GetSpellSprite(string dataId)
        {
            return GetObject<Sprite>(dataId, SPELLS);
        }

        public T GetParamObject<T>(string dataId, string parameter, string folderPrefix = null) where T : UnityEngine.Object
        {
            var res = GetParamResourcePair(dataId);
            if (res == null)
                return null;
            // Example: with views [{parameter "mage", viewId "staff_m"}] and defaultViewId
            // "staff", parameter "mage" gives "staff_m" and any other parameter gives "staff".
            var viewId = res.defaultViewId;
            var pair = res.views.FirstOrDefault(x => x.parameter == parameter);
            if (pair != null)
                viewId = pair.viewId;

            if (string.IsNullOrEmpty(folderPrefix))
                return ContentLoader.Instance.Load<T>(viewId, null);
            // Unlike GetSpriteByViewId, a failed load here returns null without logging.
            return ContentLoader.Instance.Load<T>(folderPrefix + viewId, null);
        }

        public T GetObject<T>(string dataId, string folderPrefix = null) where T : UnityEngine.Object
        {
            // Repeats the GetResourceData lookup inline, with the same error log and null result.
            var idData = sData.resourcesIds.FirstOrDefault(x => x.dataId == dataId);
            if (idData == null)
            {
                Debug.LogError($"\"{ConfigName}.json\", no key-value pair with id: {dataId}");
                return null;
            }
            if (string.IsNullOrEmpty(folderPrefix))
                return ContentLoader.Instance.Load<T>(idData.viewId, null);
            return ContentLoader.Instance.Load<T>(folderPrefix + idData.viewId, null);
        }
    }

    [Serializable]
    public class sResourcePair : ISData
    {
        public string dataId;
        public string viewId;
    }
}
