/*
 * Holds spell effect tables, one list per effect kind, and finds an entry by effect id and level.
 * The effect kind is a string that must name a public instance field of sSpellEffects, and that
 * field is read by reflection. Renaming a field therefore changes which effectType strings
 * resolve. Init stores the config object with an as-cast, and SaveToConfig returns it unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace BAT
{
    public class SpellEffectsManager : Singleton<SpellEffectsManager>, IConfigManager
    {
        [Serializable]
        public class sSpellEffects : ISData
        {
            public List<sCritical> critical = new List<sCritical>();
            public List<sSpellDamage> damage = new List<sSpellDamage>();
            public List<sDamageBuff> damageBuff = new List<sDamageBuff>();
            public List<sCriticalBuff> criticalBuff = new List<sCriticalBuff>();
            public List<sDefenseBuff> defenseBuff = new List<sDefenseBuff>();
            public List<sHealthBuff> healthBuff = new List<sHealthBuff>();
            public List<sAttackMod> attackMod = new List<sAttackMod>();
            public List<sStatusEffect> statusEffect = new List<sStatusEffect>();
            public List<sInitiativeBuff> initiativeBuff = new List<sInitiativeBuff>();
            public List<sAttackBuff> attackBuff = new List<sAttackBuff>();
            public List<sRevival> revival = new List<sRevival>();
        }

        [SerializeField] sSpellEffects sData;

        /// <summary>
        /// Public and Instance restrict the lookup to public non-static fields such as "damage" or
        /// "revival". IgnoreCase is not set, so names must match case exactly.
        /// </summary>
        const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetField;


        public object SaveToConfig() { return sData; }
        public void Init(object data) { sData = data as sSpellEffects; }

        public string ConfigName => "spellEffects";
        public Type DataType => typeof(sSpellEffects);

        /// <summary>
        /// T must match the element type of the named list, or the cast throws. Priority is written
        /// to the copy, so the shared table entry keeps its own.
        /// </summary>
        public T GetPart<T>(sMagicEffect data) where T : sLeveled
        {
            var dataType = sData.GetType();
            // effectType must equal a field name exactly, e.g. "healthBuff"; "HealthBuff" finds
            // nothing and logs an error.
            var field = dataType.GetField(data.effectType, flags);
            if (field == null)
            {
                Debug.LogErrorFormat("{0}: No effect with effectType \"{1}\"", ConfigName, data.effectType);
                return null;
            }
            var value = field.GetValue(sData);
            // Matching is delegated to the list overload. When no entry has both the level and the
            // effect id, model starts as null.
            var model = GetPart(data, (List<T>)value);
            model = SData.Copy(model);
            // Only parts deriving from sMagicPart carry a priority; other sLeveled types skip this
            // write.
            var magicPart = model as sMagicPart;
            if (magicPart != null)
                magicPart.priority = data.priority;
            return model;
        }

        public T GetPart<T>(string effectId, string effectType, int level) where T : sLeveled
        {
            var dataType = sData.GetType();
            var field = dataType.GetField(effectType, flags);
            if (field == null)
            {
                Debug.LogErrorFormat("{0}: No effect with effectType \"{1}\"", ConfigName, effectType);
                return null;
            }
            var value = field.GetValue(sData);
            var list = (List<T>)value;
            // Unlike the first overload, no priority is applied. Both fields must match: level 2
            // of "burn" skips the level 1 and level 3 entries of "burn".
            var model = list.FirstOrDefault(x => x.level == level && x.effectId == effectId);
            model = SData.Copy(model);
            return model;
        }

        // по всем effectov находит первый effect с нужным уровнем и возвращает его
        public T GetPart<T>(sMagicEffect data, List<T> effects) where T : sLeveled
        {
            // Takes the first match in list order, so duplicate (effectId, level) pairs resolve to
            // the earliest entry; no match yields null.
            return effects.FirstOrDefault(x => x.level == data.level && x.effectId == data.effectId);
        }
    }
}
