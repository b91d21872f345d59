using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using BAT.Challenges;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// Texts of the "localization" config by key: a name (text) and a longer description per term.
    /// A missing term shows its key, also before the configs are loaded.
    /// </summary>
    public class LocalizationManager : Singleton<LocalizationManager>, IConfigManager
    {
        [Serializable]
        public class sTerm
        {
            public string key;
            public string text;
            public string description;
        }

        [Serializable]
        public class sLocalizationManager : ISData
        {
            public List<sTerm> terms = new List<sTerm>();
            public Color positiveColor = Color.green;
            public Color negativeColor = Color.red;
        }

        /// <summary>
        /// Numbers in a text, with an optional sign and percent: "+15%", "3", "-0.5".
        /// </summary>
        private static readonly Regex NumberPattern = new Regex(@"[+-]?\d+(?:[.,]\d+)?%?");

        [SerializeField] sLocalizationManager sData = new sLocalizationManager();
        private readonly Dictionary<string, sTerm> _terms = new Dictionary<string, sTerm>();

        public string ConfigName => "localization";
        public Type DataType => typeof(sLocalizationManager);

        public object SaveToConfig() { return sData; }

        public void Init(object data)
        {
            sData = data as sLocalizationManager ?? new sLocalizationManager();
            _terms.Clear();
            foreach (var term in sData.terms)
            {
                if (term != null && !string.IsNullOrEmpty(term.key))
                {
                    _terms[term.key] = term;
                }
            }
        }

        public Color PositiveColor => sData.positiveColor;
        public Color NegativeColor => sData.negativeColor;

        public string GetTranslation(string key)
        {
            sTerm term;
            if (key != null && _terms.TryGetValue(key, out term) && !string.IsNullOrEmpty(term.text))
            {
                return term.text;
            }
            return key;
        }

        public string GetDescriptionTranslation(string key)
        {
            sTerm term;
            if (key != null && _terms.TryGetValue(key, out term) && !string.IsNullOrEmpty(term.description))
            {
                return term.description;
            }
            return key;
        }

        /// <summary>
        /// Weapons are named per character class under "&lt;equipId&gt;_&lt;charClass&gt;"; the
        /// plain id is the fallback and the key for everything else.
        /// </summary>
        public string GetEquipName(string equipId, string charClass, bool isWeapon = false)
        {
            return GetTranslation(GetEquipKey(equipId, charClass, isWeapon));
        }

        public string GetEquipDesctiption(string equipId, string charClass, bool isWeapon = false)
        {
            return GetDescriptionTranslation(GetEquipKey(equipId, charClass, isWeapon));
        }

        private string GetEquipKey(string equipId, string charClass, bool isWeapon)
        {
            if (isWeapon || ItemsManager.Instance.IsWeapon(equipId))
            {
                var classKey = equipId + "_" + charClass;
                if (_terms.ContainsKey(classKey))
                {
                    return classKey;
                }
            }
            return equipId;
        }

        /// <summary>
        /// The text of an item's on-hit and on-strike effects, under "&lt;equipId&gt;Parameters".
        /// </summary>
        public string GetParametersTranslation(string equipId)
        {
            return FormatParamteres(GetDescriptionTranslation(equipId + "Parameters"));
        }

        /// <summary>
        /// Colours the numbers of a text: negative ones with NegativeColor, others with PositiveColor.
        /// </summary>
        public string FormatParamteres(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return NumberPattern.Replace(text, m => m.Value.ToStringColorize(m.Value.StartsWith("-") ? NegativeColor : PositiveColor));
        }

        /// <summary>
        /// Title from the challenge's term text, description from its description with {0} as the
        /// target amount and {1} as the translated target.
        /// </summary>
        public void GetChallengeTranslations(IChallenge challenge, out string title, out string description)
        {
            title = GetTranslation(challenge.DataId);
            var target = string.IsNullOrEmpty(challenge.TargetId) ? string.Empty : GetTranslation(challenge.TargetId);
            description = GetDescriptionTranslation(challenge.DataId)
                .Replace("{0}", challenge.TargetAmount.ToString(CultureInfo.InvariantCulture))
                .Replace("{1}", target);
        }

        /// <summary>
        /// One decimal at most: 12 gives "12", 12.345 gives "12.3".
        /// </summary>
        public static string FormatFloat(float value)
        {
            return value.ToString("0.#", CultureInfo.InvariantCulture);
        }
    }
}
