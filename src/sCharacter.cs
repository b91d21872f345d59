/*
 * Defines serializable character stats and the combat values derived from them. sCharacter holds
 * base stat blocks: AddEquimentValues sums equipment into them using each block's + operator,
 * Upgrade replaces them wholesale, and Power, Toughness and Defense are computed from them. The
 * remaining types are plain data records for loot, effects, item slots, amounts and buffs, read
 * and written as JSON.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BAT
{
    [Serializable]
    public class sCharacter : ISData
    { 
        public string dataId;
        public string charClass;
         
        public string attackSpell;
        public List<string> spells = new List<string>();

        public string aiTemplate;

        public List<sSpawnEffect> spawnEffects = new List<sSpawnEffect>();

        public sDamage damage;
        public sCritical critical;
        public sDefense defense;
        public sHealth health;
        public sOnKill onKill;
        public sAttackMod attack;
        public int initiative = 50;
        /// <summary>
        /// Private and without SerializeField, so JsonUtility does not save it. It is created
        /// lazily on first read, which makes the id unique per object for the current run only.
        /// </summary>
        private string instanceId;

        public string InstanceId
        {
            get
            {
                if (string.IsNullOrEmpty(instanceId))
                {
                    instanceId = System.Guid.NewGuid().ToStringInvariant();
                }
                return instanceId;
            }
        }

        /// <summary>
        /// Adds the stats; it does not track them, so applying the same equipment twice doubles its
        /// bonus. To recompute, start again from Upgrade or from base stats. sCritical is a class,
        /// so both critical values must be non-null for its + operator.
        /// </summary>
        public void AddEquimentValues(sEquipment equip)
        {
            damage += equip.damage;
            critical += equip.critical;
            defense += equip.defense;
            health += equip.health;
            attack += equip.attack;
            initiative += equip.initiative;
        }

        public void AddEquipsValues(List<sEquipment> equips)
        {
            foreach (var equip in equips)
            {
                AddEquimentValues(equip);
            }
        }

        public float Power
        {
            get
            {
                // Power is average damage times (clamped crit chance × crit damage + 1). For
                // example, damage 10 to 20, chance 0.25 and crit damage 2 give 15 × 1.5 = 22.5,
                // and a crit chance above 1 counts as 1.
                return 0.5f * (damage.minDmg + damage.maxDmg) * (Mathf.Clamp01(critical.critHitChance) * critical.critHitDamage + 1);
            }
        }

        public float Accuracy
        {
            get
            {
                return attack.accuracy;
            }
        }

        public float Toughness
        {
            get
            {
                // Toughness is healthMax × (1 + Defense / 100) × (1 + dodgeChance). For example,
                // 200 health, 50 defense points and 0.1 dodge give 200 × 1.5 × 1.1 = 330. Because
                // Defense is capped, the middle factor is at most 1.75.
                return health.healthMax * (Defense / 100f + 1)* (defense.dodgeChance + 1);
            }
        }

        public int Defense
        {
            get
            {
                // Clamps defense points to the range 0 to 75; for example, 90 becomes 75 and -5
                // becomes 0.
                return Mathf.Clamp(defense.defensePoints, 0, 75);
            }
        }

        /// <summary>
        /// Replaces the stat blocks instead of adding to them, so any equipment bonuses added
        /// earlier are lost and must be applied again. Spells, AI template and spawn effects are
        /// left unchanged.
        /// </summary>
        public void Upgrade(sCharacterUpgrade upgrade)
        {
            health = upgrade.health;
            damage = upgrade.damage;
            critical = upgrade.critical;
            defense = upgrade.defense;
            attack = upgrade.attack;
            initiative = upgrade.initiative;
        }

    }

    [Serializable]
    public class sEnemyCharacter : sCharacter
    {
        public sDamageCoef dmgCoef;
        public sHealthCoef healthCoef;
    }

    [Serializable]
    public class sPlayerCharacter : sCharacter
    {
        public List<sMagicEffect> appliedEffects = new List<sMagicEffect>();
    }

    [Serializable]
    public class sActiveModifiers : ISData
    {
        public List<sSpellDamage> spellDamages = new List<sSpellDamage>();
        public List<sHealthBuff> healthBuffs = new List<sHealthBuff>();
        public List<sDamageBuff> damageBuffs = new List<sDamageBuff>();
        public List<sDefenseBuff> defenseBuffs = new List<sDefenseBuff>();
        public List<sCriticalBuff> criticalBuffs = new List<sCriticalBuff>();
        public List<sInitiativeBuff> initiativeBuffs = new List<sInitiativeBuff>();
        public List<sStatusEffect> statusEffects = new List<sStatusEffect>();
        public List<sAttackBuff> attackBuffs = new List<sAttackBuff>();
    }



    #region struct
    [Serializable]
    public struct sDamage
    {
        public int minDmg; //min Dmg
        public int maxDmg; //max Dmg

        /// <summary>
        /// Adds field by field into a new value, so neither operand changes.
        /// </summary>
        public static sDamage operator +(sDamage arg1, sDamage arg2)
        {
            return new sDamage()
            {
                minDmg = arg1.minDmg + arg2.minDmg,
                maxDmg = arg1.maxDmg + arg2.maxDmg,
            };
        }
    }

    [Serializable]
    public class sCritical : sLeveled
    {
        public float critHitDamage = 0;// Крит урон
        public float critHitChance = 0; // Шанс критического удара
        public float apCoef = 0;//Коэффициент пробития брони

        /// <summary>
        /// Builds a new object, so neither operand changes; a null operand throws.
        /// </summary>
        public static sCritical operator +(sCritical arg1, sCritical arg2)
        {
            return new sCritical()
            {
                critHitDamage = arg1.critHitDamage + arg2.critHitDamage,
                critHitChance = arg1.critHitChance + arg2.critHitChance,
                apCoef = arg1.apCoef + arg2.apCoef
            };
        }
    }
    [Serializable]
    public struct sDefense : ISData
    {
        public float dodgeChance;// increase chance for dodge
        public float resist;// от конкретных эффектов
        public float blindResist;
        public int defensePoints;

        public static sDefense operator +(sDefense arg1, sDefense arg2)
        {
            return new sDefense()
            {
                dodgeChance = arg1.dodgeChance + arg2.dodgeChance,
                resist = arg1.resist + arg2.resist,
                blindResist = arg1.blindResist + arg2.blindResist,
                defensePoints = arg1.defensePoints + arg2.defensePoints,
            };
        }
    }

    [Serializable]
    public struct sHealth : ISData
    {
        public int healthMax; // макс ХП

        public static sHealth operator +(sHealth arg1, sHealth arg2)
        {
            return new sHealth()
            {
                healthMax = arg1.healthMax + arg2.healthMax,
            };
        }
    }

    [Serializable]
    public class sOnKill : ISData
    {
        public int money;
        public int expirience;
        /// <summary>
        /// A new instance starts with one default loot entry, which is replaced when the JSON
        /// supplies lootTable.
        /// </summary>
        public List<sLoot> lootTable = new List<sLoot>() { new sLoot() };
    }

    [Serializable]
    public class sLoot : ISData
    {
        public string item;
        public float chance;
        public int quantity;
    }

    [Serializable]
    public class sSpawnEffect : ISData
    {
        public string effectName;
        public int turns;
    }

    [Serializable]
    public class sLastingEffect : ISData
    {
        public string effectName;
        public string value;
        public int turns;
    }

    [Serializable]
    public class sItemInSlot : ISData
    {
        public string item;
    }


    [Serializable]
    public class sDataAmount : ISData
    {
        public string dataId;
        public int amount;
    }

    [Serializable]
    public class sBoosterDataAmount : sDataAmount
    {
        public string rarity;
    }


    [Serializable]
    public class sDamageBuff : sBuff
    {
        public float damageModifier;

        /// <summary>
        /// A multiplier of 1 or more counts as positive; for example, 1.0 is positive and 0.8 is
        /// not.
        /// </summary>
        public override bool IsPositive()
        {
            return damageModifier >= 1;
        }
    }


    #endregion struct
}
