/*
 * Keeps the game-wide constants read from the "gameConsts" config and exposes each one as a
 * read-only property. Init stores a copy of the passed data, falling back to a new default set
 * when the copy is null, so the properties always have an object to read. SaveToConfig returns the
 * same object the properties read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// Game-wide constants from the "gameConsts" config: battle modifiers, energy regeneration,
    /// rest-zone blessings and the support and legal links.
    /// </summary>
    public class GameConstsManager : Singleton<GameConstsManager>, IConfigManager
    {
        /// <summary>
        /// Field initialisers are the values used for keys missing from the config.
        /// </summary>
        [Serializable]
        public class sGameConstsManager : ISData
        {
            /// <summary>
            /// The multipliers default to 1, the neutral factor.
            /// </summary>
            public float breakDefenceModifier = 1f;
            public float enragedDefenseModifier = 1f;
            public int maxDefence = 75;
            public float markedDamageModifier = 1f;
            public float weaknessDamageModifier = 1f;
            public float enragedDamageModifier = 1f;
            public int stunTurns = 1;
            public sInitiativeBuff firstStrikeInitiative = new sInitiativeBuff();
            public sCritical firstStrikeCrit = new sCritical();
            /// <summary>
            /// blindedAccuracy has no initialiser, so it is 0 when the config omits it.
            /// </summary>
            public float blindedAccuracy;
            /// <summary>
            /// Seconds to regenerate one energy point.
            /// </summary>
            public float lifeEnergySecondsCost = 300f;
            public List<sMagicItem> blessings = new List<sMagicItem>();
            public string supportLink;
            public string aboutLink;
            public string policyLink;
            public string termsLink;
        }

        /// <summary>
        /// Initialised here so the properties can be read before Init is called.
        /// </summary>
        [SerializeField] sGameConstsManager sData = new sGameConstsManager();

        /// <summary>
        /// Folder for downloaded content (configs, sounds), with a trailing separator.
        /// </summary>
        public static string CachePath => Path.Combine(Application.persistentDataPath, "Cache") + Path.DirectorySeparatorChar;

        public string ConfigName => "gameConsts";
        public Type DataType => typeof(sGameConstsManager);

        public object SaveToConfig() { return sData; }

        public void Init(object data)
        {
            // The as cast yields null for data of any other type.
            sData = SData.Copy(data as sGameConstsManager) ?? new sGameConstsManager();
        }

        public float BreakDefenceModifier => sData.breakDefenceModifier;
        public float EnragedDefenseModifier => sData.enragedDefenseModifier;
        public int MaxDefence => sData.maxDefence;
        public float MarkedDamageModifier => sData.markedDamageModifier;
        public float WeaknessDamageModifier => sData.weaknessDamageModifier;
        public float EnragedDamageModifier => sData.enragedDamageModifier;
        public int StunTurns => sData.stunTurns;
        public sInitiativeBuff FirstStrikeInitiative => sData.firstStrikeInitiative;
        public sCritical FirstStrikeCrit => sData.firstStrikeCrit;
        public float BlindedAccuracy => sData.blindedAccuracy;
        public float LifeEnergySecondsCost => sData.lifeEnergySecondsCost;
        /// <summary>
        /// Returns the stored list itself, so changes a caller makes to it change these constants
        /// too.
        /// </summary>
        public List<sMagicItem> Blessings => sData.blessings;
        public string SupportLink => sData.supportLink;
        public string AboutLink => sData.aboutLink;
        public string PolicyLink => sData.policyLink;
        public string TermsLink => sData.termsLink;
    }
}
