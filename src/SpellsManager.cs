/*
 * Keeps the spell catalog and returns spells either by data id or by spell type among a
 * character's spells. Every lookup passes the catalog entry through SData.Copy before returning
 * it. Both GetSpell overloads call Init on that result, while GetSpellWithoutInit leaves it as it
 * is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT
{
    public class SpellsManager : Singleton<SpellsManager>, IConfigManager
    {
        [Serializable]
        public class sSpellsManager : ISData
        {
            public List<sMagicItem> spells = new List<sMagicItem>();
        }

        [SerializeField] sSpellsManager sData;

        public object SaveToConfig() { return sData; }
        public void Init(object data) { SetData(data); }

        public void SetData(object data)
        {
            var spellsData = data as sSpellsManager;
            sData = SData.Copy(spellsData);
        }

        public string ConfigName => "spells";
        public Type DataType => typeof(sSpellsManager);

        public sMagicItem GetSpellWithoutInit(string dataId)
        {
            var spell = sData.spells.FirstOrDefault(x => x.dataId == dataId);
            if (spell == null)
            {
                Debug.LogErrorFormat("{0}. No spell for id: {1}", ConfigName, dataId);
                return null;
            }
            spell = SData.Copy(spell);
            return spell;
        }

        public sMagicItem GetSpell(string dataId)
        {
            sMagicItem spell = GetSpellWithoutInit(dataId);
            spell.Init();
            return spell;
        }

        public sMagicItem GetSpell(sCharacter character, string spellType)
        {
            // Takes the first catalog spell, in catalog order, whose type matches and whose id is
            // in character.spells. The order of the character's own list plays no part.
            var spell = sData.spells.FirstOrDefault(x => x.spellType == spellType && character.spells.Contains(x.dataId));
            if (spell == null)
            {
                Debug.LogWarningFormat("{0}: Character {1} has no spells type of {2} ", ConfigName, character.dataId, spellType);
                return null;
            }
            spell = SData.Copy(spell);
            spell.Init();
            return spell;
        }
    }
}
