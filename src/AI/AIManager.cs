/*
 * Holds the "ai" config section. Init unwraps the loaded sAIManagerData into an AIManagerData
 * through GetAIManager, and SaveToConfig returns that unwrapped object. GetAbilities looks up one
 * AI template by id.
 */
using System;
using System.Linq;
using UnityEngine;

namespace BAT.AI
{
    public class AIManager : Singleton<AIManager>, IConfigManager
    {
		public static bool IsLOG = false;

        private AIManagerData sData;

        public object SaveToConfig()
        {
            return sData;
        }

        public void Init(object data)
        {
            sAIManagerData managerData = data as sAIManagerData;
            // Init expects an sAIManagerData. Any other type makes the as-cast yield null, and the
            // GetAIManager call then throws.
            sData = managerData.GetAIManager();
        }

        public string ConfigName
        {
            get { return "ai"; }
        }

        public Type DataType
        {
            get { return typeof(sAIManagerData); }
        }

        /// <summary>
        /// Gets the abilities.
        /// </summary>
        /// <returns>The abilities.</returns>
        public sAITemplate GetAbilities(string templateId)
        {
            // If templates share an id, the first match is used. If none matches, the warning is
            // logged and null goes back to the caller.
            var data = sData.templates.FirstOrDefault(x => x.templateId == templateId);
            if (data == null)
            {
                Debug.LogWarningFormat("{0}: no abilities for characterId = \"{1}\"", ConfigName, templateId);
            }
            return data;
        }
    }
}
