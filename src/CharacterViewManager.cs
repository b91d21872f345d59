/*
 * Maps character ids to view ids from the "characterViews" config. Each sParamResourcePair entry
 * has a defaultViewId and a list of views keyed by parameter. GetViewId picks the view for a
 * parameter and falls back to the default. An editor context-menu command lists the sound file
 * names built from those view ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BAT
{
    [Serializable]
    public class sCharacterView : ISData
    {
        public string characterId;
        public string viewId;
    }

    public class CharacterViewManager : Singleton<CharacterViewManager>, IConfigManager
    {
        [Serializable]
        public class sCharacterViewManager : ISData
        {
            public List<sParamResourcePair> characterViews = new List<sParamResourcePair>();
        }

        [SerializeField]
        private sCharacterViewManager sData;
        #region Overrides of IConfigManager

        public object SaveToConfig()
        {
            return sData;
        }

        public void Init(object data)
        {
            sData = data as sCharacterViewManager;
        }

        public string ConfigName
        {
            get { return "characterViews"; }
        }

        public Type DataType
        {
            get { return typeof(sCharacterViewManager); }
        }

        #endregion

        public sParamResourcePair GetCharacterViewData(string characterId)
        {
            return GetParamResourcePair(characterId);
        }

        public sParamResourcePair GetParamResourcePair(string dataId)
        {
            // Returns the stored entry itself, not a copy. A missing id logs an error and returns
            // null.
            var charData = sData.characterViews.FirstOrDefault(x => x.dataId == dataId);
            if (charData == null)
            {
                Debug.LogError(string.Format("\"{0}.json\", no key-value pair with id: {1}", ConfigName, dataId));
                return null;
            }
            return charData;
        }

        public string GetViewId(string dataId, string parameter = null)
        {
            var characterData = GetParamResourcePair(dataId);
            // An unknown id returns null without looking at any views.
            if (characterData == null)
                return null;

            string viewId = characterData.defaultViewId;

            // With no parameter, the default view is used without searching the views.
            if (string.IsNullOrEmpty(parameter))
            {
                return viewId;
            }

            // The first view whose parameter matches wins. If none matches, the warning is logged
            // and defaultViewId is kept, so an entry with views for two zones that is asked for a
            // third returns its default.
            var view = characterData.views.FirstOrDefault(x => x.parameter == parameter);
            if (view != null)
            {
                viewId = view.viewId;
            }
            else
            {
				Debug.LogWarningFormat("{0}: No view for characterId =\"{1}\" and missionZone = \"{2}\"", ConfigName, dataId, parameter);
            }
            return viewId;
        }

        /// <summary>
        /// Runs from the component's context menu in the Inspector. For the default view and each
        /// listed view it adds the names ending in Attack.ogg, Special.ogg and Death.ogg, skipping
        /// names already present, then logs them one per line.
        /// </summary>
        [ContextMenu("Print sound names")]
        void PrintSoundNames()
        {
            List<string> sfxNames = new List<string>();
            foreach (var item in sData.characterViews)
            {
                string id = item.defaultViewId + "Attack.ogg";
                if (!sfxNames.Contains(id))
                {
                    sfxNames.Add(id);
                }

                id = item.defaultViewId + "Special.ogg";
                if (!sfxNames.Contains(id))
                {
                    sfxNames.Add(id);
                }

                id = item.defaultViewId + "Death.ogg";
                if (!sfxNames.Contains(id))
                {
                    sfxNames.Add(id);
                }

                foreach (var v in item.views)
                {
                    if (!sfxNames.Contains(v.viewId))
                    {
                        id = v.viewId + "Attack.ogg";
                        if (!sfxNames.Contains(id))
                        {
                            sfxNames.Add(id);
                        }

                        id = v.viewId + "Special.ogg";
                        if (!sfxNames.Contains(id))
                        {
                            sfxNames.Add(id);
                        }

                        id = v.viewId + "Death.ogg";
                        if (!sfxNames.Contains(id))
                        {
                            sfxNames.Add(id);
                        }
                    }
                }
            }

            StringBuilder sb = new StringBuilder();
            foreach (var item in sfxNames)
            {
                sb.AppendLine(item);
            }

            Debug.Log(sb.ToString());
        }
    }
}
