/*
 * Turns a spell's raw effect records into typed parts and resolves one cast of that spell against
 * the battle state. Init, AddMagicParts and AddUpgrade pass each sMagicEffect through
 * AddMagicPart, which builds a typed part with SpellEffectsManager, files it into a per-kind list
 * and tracks the largest cooldown and the highest-priority part. Apply picks main targets from the
 * priority part and rolls a critical hit. It then walks the part lists in a fixed order and hands
 * each recharged part to AddBuff, which chooses recipients and rolls dodge, divine shield and
 * resist before calling BattleCharacter.AddBuff. _attackMod and _tutorialTurn are set by each
 * Apply and read by the per-target AddBuff, so that method only makes sense inside an Apply call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BAT.AI;
using BAT.Tutorial;

namespace BAT
{
    /// <summary>
    /// The typed part lists below start empty and are filled only by AddMagicPart, so they hold
    /// nothing until Init, AddMagicParts or AddUpgrade runs.
    /// </summary>
    [Serializable]
    public class sMagicItem : sDataItem
    {
        /// <summary>
        /// Raw records that Init converts into parts; a record with a negative level or an
        /// effectType that does not parse to TypeOfMagicPart is skipped during that conversion.
        /// </summary>
        public List<sMagicEffect> effects = new List<sMagicEffect>();
        /// <summary>
        /// Apply parses this case-insensitively to TypeOfSpell and falls back to attack when it is
        /// empty or unknown; IsAttack instead compares it case-sensitively with two literal
        /// strings.
        /// </summary>
        public string spellType;

        /// <summary>
        /// Per-kind part lists filled by AddMagicPart&lt;T&gt;; Apply processes them kind by kind
        /// in its own order, which is not the order they are declared in.
        /// </summary>
        protected List<sCritical> criticals = new List<sCritical>();
        protected List<sSpellDamage> spellDamages = new List<sSpellDamage>();
        protected List<sDamageBuff> damageBuffs = new List<sDamageBuff>();
        protected List<sCriticalBuff> criticalBuffs = new List<sCriticalBuff>();
        protected List<sDefenseBuff> defenseBuffs = new List<sDefenseBuff>();
        protected List<sHealthBuff> healthBuffs = new List<sHealthBuff>();
        protected List<sAttackMod> attackMods = new List<sAttackMod>();
        protected List<sStatusEffect> statusEffects = new List<sStatusEffect>();
        protected List<sInitiativeBuff> initiativeBuffs = new List<sInitiativeBuff>();
        protected List<sAttackBuff> attackBuffs = new List<sAttackBuff>();
        protected List<sRevival> revivals = new List<sRevival>();

        /// <summary>
        /// Spell-wide charge. The CurrentEnergy setter keeps it within 0.._maxCooldown, and it is
        /// reset to the full maximum whenever a part with a larger cooldown arrives.
        /// </summary>
        private int _currentEnergy = 0;

        /// <summary>
        /// Attack modifier for the current Apply, rebuilt from the caster's Attack on each call and
        /// handed to every target's BattleCharacter.AddBuff.
        /// </summary>
        private sAttackMod _attackMod;
        /// <summary>
        /// Largest cooldown among all parts added so far; it starts at 0, so until a part with a
        /// positive cooldown arrives, CurrentEnergy is clamped to 0.
        /// </summary>
        private int _maxCooldown;
        /// <summary>
        /// Cached priority part: set by CheckPriorityAndCooldown as parts arrive, cleared when it
        /// is replaced by a higher level, and recomputed by PriorityPart when null.
        /// </summary>
        private sMagicPart priorityPart = null;

        /// <summary>
        /// Every part from all eleven kind lists, kept in one list so OnTurnRecharge and
        /// CheckPriorityAndCooldown can reach each part's energy in a single pass.
        /// </summary>
        private List<sLeveled> _allEffects = new List<sLeveled>();

        /// <summary>
        /// Scripted turn passed to Apply; when it is set, it decides the affection of the first hit
        /// on each enemy target instead of the dodge and resist rolls.
        /// </summary>
        private sTutorialCombatTurn _tutorialTurn = null;

        /// <summary>
        /// Set once Init has converted effects. Later Init calls do nothing, so records added to
        /// effects after that point only take effect through AddMagicParts or AddUpgrade.
        /// </summary>
        public bool IsInited { get; private set; }

        /// <summary>
        /// Case-sensitive, unlike the enum parse in Apply: a spellType of "Attack" is treated as an
        /// attack type there but not here.
        /// </summary>
        public bool IsAttack { get { return spellType.Equals("attack") || spellType.Equals("aoeAttack"); } }

        /// <summary>
        /// AddBuff reads this to decide whether enemy targets get a dodge roll at all, so a spell
        /// without damage parts is never dodged.
        /// </summary>
        public bool ProvideDamage
        {
            get { return (spellDamages.Count != 0); }
        }

        /// <summary>
        /// These return the live lists, so a caller that adds or removes entries changes what the
        /// next Apply will cast.
        /// </summary>
        public List<sAttackBuff> AttackBuffs { get { return attackBuffs; } }
        public List<sCritical> Criticals { get { return criticals; } }
        public List<sSpellDamage> SpellDamages { get { return spellDamages; } }
        public List<sDamageBuff> DamageBuffs { get { return damageBuffs; } }
        public List<sCriticalBuff> CriticalBuffs { get { return criticalBuffs; } }
        public List<sDefenseBuff> DefenseBuffs { get { return defenseBuffs; } }
        public List<sHealthBuff> HealthBuffs { get { return healthBuffs; } }
        public List<sAttackMod> AttackMods { get { return attackMods; } }
        public List<sStatusEffect> StatusEffects { get { return statusEffects; } }
        public List<sRevival> Revivals { get { return revivals; } }
        public List<sInitiativeBuff> InitiativeBuffs { get { return initiativeBuffs; } }


        /// <summary>
        /// Adds parts with no check against effects, so it can bring in effectIds that Init never
        /// saw; duplicates still resolve by level in AddMagicPart&lt;T&gt;.
        /// </summary>
        public void AddMagicParts(List<sMagicEffect> activeEffects)
        {
            foreach (sMagicEffect data in activeEffects)
            {
                AddMagicPart(data);
            }
        }

        /// <summary>
        /// Only records whose effectId already appears in effects are used; the rest are dropped
        /// silently. The incoming record is passed on, not the matched entry, so it replaces a held
        /// part only when its level is higher.
        /// </summary>
        public void AddUpgrade(List<sMagicEffect> activeEffects)
        {
            foreach (sMagicEffect data in activeEffects)
            {
				sMagicEffect effect = effects.FirstOrDefault(x=>x.effectId == data.effectId);
                if (effect != null)
                    AddMagicPart(data);
            }
        }

        public int CurrentEnergy
        {
            get { return _currentEnergy; }
            set
            {
                // For example, with _maxCooldown 3, adding 5 to an energy of 2 leaves 3, and any
                // negative value becomes 0.
                value = Mathf.Clamp(value, 0, _maxCooldown);
                _currentEnergy = value;
            }
        }

        /// <summary>
        /// The getter gives a fraction of Cooldown. The setter converts back using _maxCooldown
        /// through Mathf.RoundToInt, so 0.5 with _maxCooldown 3 gives 1.5 and then 2.
        /// </summary>
        public float NormalizedEnergy
        {
            get { return Mathf.Clamp01((float)CurrentEnergy / Cooldown); }
            set
            {
                int energy = Mathf.RoundToInt(value * _maxCooldown);
                CurrentEnergy = energy;
            }
        }

        /// <summary>
        /// Compares against the priority part's cooldown rather than _maxCooldown; with no priority
        /// part, Cooldown is 0 and the spell counts as recharged at any energy.
        /// </summary>
        public bool IsRecharged { get { return CurrentEnergy >= Cooldown; } }

        /// <summary>
        /// Reading this can trigger the lazy selection in PriorityPart, including its warning log.
        /// </summary>
        public int Cooldown
        {
            get
            {
                if (PriorityPart == null)
                    return 0;
                return PriorityPart.cooldown;
            }
        }

        /// <summary>
        /// Parses the priority part's target case-insensitively and defaults to self when the text
        /// matches no TypeOfTarget. It dereferences PriorityPart directly, so callers check it for
        /// null first, as Apply does.
        /// </summary>
        public TypeOfTarget PriorityTarget
        {
            get
            {
                TypeOfTarget target;
                if (!PriorityPart.target.TryParseToEnum<TypeOfTarget>(out target, true))
                {
                    target = TypeOfTarget.self;
                }
                return target;
            }
        }

        /// <summary>
        /// When the cache is null this asks SelectPriority, which considers only alive parts and
        /// never looks at criticals or attackMods. A null result is not cached, so the search and
        /// the warning repeat on every read.
        /// </summary>
        public sMagicPart PriorityPart
        {
            get
            {
                if (priorityPart == null)
                {
                    priorityPart = SelectPriority(this);
                }
                if (priorityPart == null)
                    Debug.LogWarning("no priority effect for spell: " + dataId);
                return priorityPart;
            }
        }

        /// <summary>
        /// Apply and GetDamage both call this first, so other callers need not; the IsInited flag
        /// keeps effects from being converted more than once.
        /// </summary>
        public void Init()
        {
            if (IsInited) return;
            foreach (sMagicEffect data in effects)
            {
                AddMagicPart(data);
            }
            IsInited = true;
        }

        private void CheckPriorityPart()
        {
            bool positive = priorityPart.IsPositive();
            if (positive)
            {
                spellDamages.Clear();
                if (priorityPart.target != TypeOfTarget.allFriends.ToString())
                {
                    sHealthBuff healthBuff = healthBuffs.FirstOrDefault(x => x.target == TypeOfTarget.allFriends.ToString());
                    if (healthBuff != null)
                    {
                        priorityPart = healthBuff;
                    }
                }
            }
            else
            {
                for (int i = healthBuffs.Count - 1; i >= 0; i--)
                {
                    sHealthBuff healthBuff = healthBuffs[i];
                    if (healthBuff.IsPositive())
                    {
                        if (healthBuff.target != TypeOfTarget.self.ToString())
                        {
                            healthBuffs.Remove(healthBuff);
                        }
                    }
                }
                if (priorityPart.target != TypeOfTarget.allEnemies.ToString())
                {
                    sSpellDamage spellDamage = spellDamages.FirstOrDefault(x => x.target == TypeOfTarget.allEnemies.ToString());
                    if (spellDamage != null)
                    {
                        priorityPart = spellDamage;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the same amount to the spell and to every part in _allEffects. Apply sets a part's
        /// energy to 0 when it fires, so this is how parts become recharged again.
        /// </summary>
        public void OnTurnRecharge(int energy)
        {
            CurrentEnergy += energy;
            foreach (sLeveled part in _allEffects)
            {
                part.CurrentEnergy += energy;
            }
        }


        /// <summary>
        /// Computes a damage range with no random rolls and no recharge checks. It starts from the
        /// caster's own min and max and adds each damage part, scaled by its modifier and the
        /// caster's weakness and enraged states.
        /// </summary>
        public sSpellDamage GetDamage(BattleCharacter self)
        {
            Init();

            // A spell with no damage parts returns an empty sSpellDamage rather than the caster's
            // base damage.
            if (spellDamages.Count == 0) return new sSpellDamage();

            // Starts with modifier 1 and the caster's apCoef; the parts below only add to these
            // values.
            sSpellDamage spellDamage = new sSpellDamage()
            {
                minDmg = self.Damage.minDmg,
                maxDmg = self.Damage.maxDmg,
                damageModifier = 1,
                ApCoef = self.Critical.apCoef
            };

            // Silenced caster using this spell as its basic attack: only the first damage part
            // with positive priority counts, and critical parts do not raise ApCoef.
            if (self.State.HasFlag(TypeOfStatusEffect.silence) && self.AttackSpell.dataId == dataId)
            {
                sSpellDamage damage = spellDamages.FirstOrDefault(x => x.priority > 0);
                if (damage == null)
                {
                    return new sSpellDamage();
                }
                float damageModifier = damage.damageModifier;
                if (self.State.HasFlag(TypeOfStatusEffect.weakness))
                {
                    damageModifier *= GameConstsManager.Instance.WeaknessDamageModifier;
                }
                if (self.State.HasFlag(TypeOfStatusEffect.enraged))
                {
                    damageModifier *= GameConstsManager.Instance.EnragedDamageModifier;
                }
                if (damageModifier > 0)
                {
                    // Each part is rounded up on its own. For example, a part of 4..7 with
                    // modifier 1.5 adds 6 and 11 to the caster's range.
                    spellDamage.minDmg += Mathf.CeilToInt(damage.minDmg * damageModifier);
                    spellDamage.maxDmg += Mathf.CeilToInt(damage.maxDmg * damageModifier);
                }
            }
            else
            {
                // Normal path: every critical part adds its apCoef, whether or not it is
                // recharged.
                foreach (sCritical crit in criticals)
                {
                    spellDamage.ApCoef += crit.apCoef;
                }

                // Every damage part counts here regardless of recharge, unlike in Apply. A part
                // whose combined modifier is zero or below adds nothing.
                foreach (sSpellDamage damage in spellDamages)
                {
                    float damageModifier = damage.damageModifier;
                    if (self.State.HasFlag(TypeOfStatusEffect.weakness))
                    {
                        damageModifier *= GameConstsManager.Instance.WeaknessDamageModifier;
                    }
                    if (self.State.HasFlag(TypeOfStatusEffect.enraged))
                    {
                        damageModifier *= GameConstsManager.Instance.EnragedDamageModifier;
                    }
                    if (damageModifier > 0)
                    {
                        spellDamage.minDmg += Mathf.CeilToInt(damage.minDmg * damageModifier);
                        spellDamage.maxDmg += Mathf.CeilToInt(damage.maxDmg * damageModifier);
                    }
                }
            }

            return spellDamage;
        }

        /// <summary>
        /// Resolves one cast: it records the spell type, picks main targets, builds crit and attack
        /// totals, then lets each recharged part act through AddBuff. Parts run in a fixed order:
        /// silence effects, damage, damage buffs, defense, critical buffs, attack buffs, health,
        /// other status effects, initiative, revival. The per-target AddBuff returns for a target
        /// whose affection is no longer none, so this order decides which part's outcome a target
        /// keeps.
        /// </summary>
        public TotalAttackResult Apply(AttackData attackData, sTutorialCombatTurn turn = null)
        {
            // Stored before anything else so the per-target AddBuff sees this call's scripted
            // turn; passing null clears the one from the previous call.
            _tutorialTurn = turn;

            Init();

            var result = new TotalAttackResult();
            result.magicItem = this;
            // This local shadows the field of the same name, which is reached through
            // this.spellType.
            TypeOfSpell spellType;
            if (string.IsNullOrEmpty(this.spellType) ||
                !this.spellType.TryParseToEnum<TypeOfSpell>(out spellType, true))
            {
                spellType = TypeOfSpell.attack;
            }
            result.SpellType = spellType;

            // Without effects or a priority part, nothing is targeted and the result carries only
            // the spell type.
            if (effects.Count == 0 || PriorityPart == null)
            {
                return result;
            }

            // A revival priority part aims at the dead characters in attackData; any other
            // priority part aims at living ones.
            if (PriorityPart is sRevival)
            {
                switch (PriorityTarget)
                {
                    case TypeOfTarget.self:
                        result.AddMainTarget(attackData.DeadFriend);
                        break;

                    case TypeOfTarget.friend:
                        result.AddMainTarget(attackData.DeadFriend);
                        break;

                    case TypeOfTarget.enemy:
                        result.AddMainTarget(attackData.DeadEnemy);
                        break;

                    case TypeOfTarget.allFriends:
                        result.AddMainTargets(attackData.DeadFriends);
                        break;

                    case TypeOfTarget.allEnemies:
                        result.AddMainTargets(attackData.DeadEnemies);
                        break;
                }
            }
            else
            {
                switch (PriorityTarget)
                {
                    case TypeOfTarget.self:
                        result.AddMainTarget(attackData.Self);
                        break;

                    case TypeOfTarget.friend:
                        result.AddMainTarget(attackData.Friend);
                        break;

                    case TypeOfTarget.enemy:
                        result.AddMainTarget(attackData.Enemy);
                        break;

                    case TypeOfTarget.allFriends:
                        result.AddMainTargets(attackData.AliveFriends);
                        break;

                    case TypeOfTarget.allEnemies:
                        result.AddMainTargets(attackData.AliveEnemies);
                        break;
                }
            }

            BattleCharacter sender = attackData.Self;

            // Crit and attack totals start from the caster's own stats and are raised below by
            // recharged parts.
            sCritical criticalTotal = new sCritical();
            criticalTotal += sender.Critical;

            _attackMod = new sAttackMod();
            _attackMod += attackData.Self.Attack;

            // Silenced caster casting this as its basic attack: one damage part, with range taken
            // from the caster and a crit roll on the caster's own crit chance. No other parts, no
            // revival and no fail marking follow.
            if (sender.State.HasFlag(TypeOfStatusEffect.silence) && sender.AttackSpell.dataId == dataId)
            {
                sSpellDamage damage = spellDamages.FirstOrDefault(x => x.priority > 0);
                if (damage == null)
                {
                    // Returns without CheckFails, so the main targets picked above get no fail
                    // marking.
                    Debug.LogErrorFormat("No priority damage in attack spell for spellId = \"{0}\"", dataId);
                    return result;
                }

                // The stored damage part is overwritten with the caster's range and then scaled,
                // so its min and max change on every such cast.
                damage.minDmg = sender.Damage.minDmg;
                damage.maxDmg = sender.Damage.maxDmg;

                float damageModifier = damage.damageModifier;
                float crit = UnityEngine.Random.value;
                bool criticalHit = crit < criticalTotal.critHitChance;

                result.IsCritical = criticalHit;
                if (criticalHit)
                {
                    damageModifier *= criticalTotal.critHitDamage;
                }

                if (sender.State.HasFlag(TypeOfStatusEffect.weakness))
                {
                    damageModifier *= GameConstsManager.Instance.WeaknessDamageModifier;
                }
                if (sender.State.HasFlag(TypeOfStatusEffect.enraged))
                {
                    damageModifier *= GameConstsManager.Instance.EnragedDamageModifier;
                }
                if (damageModifier > 0)
                {
                    // For example, a caster range of 10..14 with modifier 1 and a crit multiplier
                    // of 2 gives 20..28.
                    damage.minDmg = Mathf.CeilToInt(damage.minDmg * damageModifier);
                    damage.maxDmg = Mathf.CeilToInt(damage.maxDmg * damageModifier);
                }
                // ApCoef is limited to 0..1 whatever the summed critical totals reach.
                damage.ApCoef = Mathf.Clamp01(criticalTotal.apCoef);

                AddBuff(damage, _attackMod.accuracy, attackData, result);

                return result;
            }

            // A critical part counts only when it is recharged and both its chance and damage are
            // at least 0.00001 away from zero; a skipped part keeps its energy. After each part is
            // folded in, 1 is taken off critHitDamage and the part is drained to 0.
            foreach (sCritical critical in criticals)
            {
                if (!critical.IsRecharged())
                    continue;

                if (Math.Abs(critical.critHitChance) < 0.00001f || Math.Abs(critical.critHitDamage) < 0.00001f)
                    continue;
                criticalTotal += critical;
                criticalTotal.critHitDamage -= 1;
                critical.CurrentEnergy = 0;
            }

            // First strike adds fixed crit chance and crit damage from GameConstsManager on top of
            // the caster's and the parts' values.
            if (sender.State.HasFlag(TypeOfStatusEffect.firstStrike))
            {
                criticalTotal.critHitChance += GameConstsManager.Instance.FirstStrikeCrit.critHitChance;
                criticalTotal.critHitDamage += GameConstsManager.Instance.FirstStrikeCrit.critHitDamage;
            }

            // Recharged attack modifiers are folded into this cast's _attackMod, whose accuracy
            // feeds the dodge roll.
            foreach (sAttackMod mod in attackMods)
            {
                if (!mod.IsRecharged())
                    continue;
                _attackMod += mod;
                _attackMod.CurrentEnergy = 0;
            }

            // Blinded adds GameConstsManager's BlindedAccuracy to the accuracy used against dodge;
            // the direction of the change comes from that constant's sign.
            float accuracy = _attackMod.accuracy;
            if (sender.State.HasFlag(TypeOfStatusEffect.blinded))
            {
                accuracy += GameConstsManager.Instance.BlindedAccuracy;
            }

            float critRoll = UnityEngine.Random.value;

            // Random.value lies in 0..1, so a critHitChance of 0.3 crits on rolls below 0.3; until
            // the hard tutorial is finished, no crit happens.
            bool isCrit = critRoll < criticalTotal.critHitChance;
            if (!TutorialManager.Instance.IsHardFinished)
                isCrit = false;

            result.IsCritical = isCrit;

            // Silence effects run before damage, so a target that dodges or resists here keeps
            // that affection and later parts skip it. The later status-effect loop leaves silence
            // out, so it is not applied twice.
            var silences = statusEffects.Where(x => x.effectName == TypeOfStatusEffect.silence.ToString());

            foreach (sStatusEffect silence in silences)
            {
                if (!silence.IsRecharged())
                    continue;
                AddBuff(silence, accuracy, attackData, result);
                silence.CurrentEnergy = 0;
            }

            // Damage parts with a non-positive modifier, or not yet recharged, are skipped. A part
            // that passes has its min and max overwritten with the caster's range and then scaled,
            // so the stored values follow the most recent cast.
            foreach (sSpellDamage damage in spellDamages)
            {
                if (damage.damageModifier <= 0)
                    continue;
                if (!damage.IsRecharged())
                    continue;

                damage.minDmg = sender.Damage.minDmg;
                damage.maxDmg = sender.Damage.maxDmg;

                float damageModifier = damage.damageModifier;
                if (isCrit)
                {
                    damageModifier *= criticalTotal.critHitDamage;
                }

                if (sender.State.HasFlag(TypeOfStatusEffect.weakness))
                {
                    damageModifier *= GameConstsManager.Instance.WeaknessDamageModifier;
                }
                if (sender.State.HasFlag(TypeOfStatusEffect.enraged))
                {
                    damageModifier *= GameConstsManager.Instance.EnragedDamageModifier;
                }
                if (damage.damageModifier > 0)
                {
                    damage.minDmg = Mathf.CeilToInt(damage.minDmg * damageModifier);
                    damage.maxDmg = Mathf.CeilToInt(damage.maxDmg * damageModifier);
                }
                damage.ApCoef = Mathf.Clamp01(criticalTotal.apCoef);
                AddBuff(damage, accuracy, attackData, result);
            }

            // Damage, defense, critical and attack buffs need only be recharged; AddBuff handles
            // the proc roll, the drain and the targeting.
            foreach (sDamageBuff buff in damageBuffs)
            {
                if (!buff.IsRecharged())
                    continue;
                AddBuff(buff, accuracy, attackData, result);
            }

            foreach (sDefenseBuff dBuff in defenseBuffs)
            {
                if (!dBuff.IsRecharged())
                    continue;
                AddBuff(dBuff, accuracy, attackData, result);
            }

            foreach (sCriticalBuff cBuff in criticalBuffs)
            {
                if (!cBuff.IsRecharged())
                    continue;
                AddBuff(cBuff, accuracy, attackData, result);
            }

            foreach (sAttackBuff attackBuff in attackBuffs)
            {
                if (!attackBuff.IsRecharged())
                    continue;
                AddBuff(attackBuff, accuracy, attackData, result);
            }

            // On a crit, the value passed on is hBuff.Copy() with healingCoeff multiplied by
            // critHitDamage, so 0.4 with a multiplier of 2 becomes 0.8. Without a crit, the part
            // itself is passed.
            foreach (sHealthBuff hBuff in healthBuffs)
            {
                if (!hBuff.IsRecharged())
                    continue;
                if (isCrit)
                {
                    sHealthBuff healthBuff = hBuff.Copy();
                    healthBuff.healingCoeff *= criticalTotal.critHitDamage;
                    AddBuff(healthBuff, accuracy, attackData, result);
                }
                else AddBuff(hBuff, accuracy, attackData, result);
            }

            foreach (sStatusEffect sEffect in statusEffects)
            {
                if (sEffect.effectName == TypeOfStatusEffect.silence.ToString())
                    continue;
                if (!sEffect.IsRecharged())
                    continue;
                AddBuff(sEffect, accuracy, attackData, result);
            }

            foreach (sInitiativeBuff iBuff in initiativeBuffs)
            {
                if (!iBuff.IsRecharged())
                    continue;
                AddBuff(iBuff, accuracy, attackData, result);
            }

            // Revival runs after every buff, and CheckFails then marks the main targets that
            // nothing reached.
            ApplyRevive(attackData, result);

            CheckFails(attackData, result);
            return result;
        }

        /// <summary>
        /// Every main target ends with a result entry, and one that got no buff and has no
        /// affection is marked fail. Afterwards, any character whose health changed and who stands
        /// on the first main target's field is added as a main target, for example one hit by an
        /// allEnemies damage part.
        /// </summary>
        private void CheckFails(AttackData attackData, TotalAttackResult result)
        {
            foreach (BattleCharacter target in result.mainTargets)
            {
                var charResult = result.GetCharactResult(target);
                if (charResult == null)
                {
                    charResult = result.AddResult(target);
                }
                if (charResult.BuffsApplied.Count == 0 && charResult.Affection == TypeOfAffection.none)
                    charResult.Affection = TypeOfAffection.fail;
            }

            BattleCharacter mainTarget = result.mainTargets.FirstOrDefault();
            foreach (CharacterAttackResult charResult in result.charResults)
            {
                if (charResult.DeltaHealth != 0 && charResult.Character.Field == mainTarget.Field)
                {
                    result.AddMainTarget(charResult.Character);
                }
            }
        }

        /// <summary>
        /// A revival part fires only if it is recharged and its target parses. It is drained before
        /// the proc roll, so a failed roll still spends the charge. The self and friend cases both
        /// use attackData.DeadFriend, the enemy case uses DeadEnemy, and the all cases walk the
        /// dead lists.
        /// </summary>
        public void ApplyRevive(AttackData attackData, TotalAttackResult result)
        {
            foreach (sRevival revival in revivals)
            {
                if (!revival.IsRecharged())
                {
                    continue;
                }
                else
                {
                    TypeOfTarget target;
                    if (!revival.target.TryParseToEnum<TypeOfTarget>(out target, true))
                        continue;
                    revival.CurrentEnergy = 0;
                    BattleCharacter deadCharacter = attackData.DeadFriend;
                    switch (target)
                    {
                        case TypeOfTarget.self:
                            if (ApplyRevive(revival, deadCharacter, result))
                            {
                                result.AddRevive(deadCharacter);
                            }
                            break;

                        case TypeOfTarget.friend:
                            if (ApplyRevive(revival, deadCharacter, result))
                            {
                                result.AddRevive(deadCharacter);
                            }
                            break;

                        case TypeOfTarget.enemy:
                            deadCharacter = attackData.DeadEnemy;
                            if (ApplyRevive(revival, deadCharacter, result))
                            {
                                result.AddRevive(deadCharacter);
                            }
                            break;

                        case TypeOfTarget.allFriends:
                            foreach (BattleCharacter friend in attackData.DeadFriends)
                            {
                                if (ApplyRevive(revival, friend, result))
                                {
                                    result.AddRevive(friend);
                                }
                            }
                            break;

                        case TypeOfTarget.allEnemies:
                            foreach (BattleCharacter enemy in attackData.DeadEnemies)
                            {
                                if (ApplyRevive(revival, enemy, result))
                                {
                                    result.AddRevive(enemy);
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false, with no result entry, for a missing or living target or a failed proc. On
        /// success, the result records the health after revival as DeltaHealth and is marked
        /// revive.
        /// </summary>
        private bool ApplyRevive(sRevival revival, BattleCharacter target, TotalAttackResult result)
        {
            if (target == null || target.IsAlive || !revival.IsProc())
                return false;

            target.Revive(revival.healthPercent);

            CharacterAttackResult charResult = result.AddResult(target);

            charResult.Affection = TypeOfAffection.revive;
            charResult.DeltaHealth = target.CurrentHealth;

            return true;
        }

        /// <summary>
        /// Resolves the buff's own target text, not the spell's priority target, into recipients.
        /// Friendly recipients get accuracy 0 and isFriend true, which skips the dodge, divine and
        /// resist checks; enemies get the cast's accuracy. Buffs whose IsAlive is false, or whose
        /// target does not parse, are ignored.
        /// </summary>
        private void AddBuff<T>(T buff, float accuracy, AttackData attackData, TotalAttackResult result) where T : sBuff
        {
            if (buff == null || !buff.IsAlive())
                return;

            TypeOfTarget target;
            if (!buff.target.TryParseToEnum<TypeOfTarget>(out target, true))
                return;

            BattleCharacter sender = attackData.Self;

            switch (target)
            {
                case TypeOfTarget.self:
                    AddBuff(sender, buff, 0, sender, true, result);
                    break;

                case TypeOfTarget.friend:
                    AddBuff(sender, buff, 0, attackData.Friend, true, result);
                    break;

                case TypeOfTarget.enemy:
                    AddBuff(sender, buff, accuracy, attackData.Enemy, false, result);
                    break;

                case TypeOfTarget.allFriends:
                    foreach (BattleCharacter friend in attackData.AliveFriends)
                    {
                        AddBuff(sender, buff, 0, friend, true, result);
                    }

                    break;

                case TypeOfTarget.allEnemies:
                    foreach (BattleCharacter enemy in attackData.AliveEnemies)
                    {
                        AddBuff(sender, buff, accuracy, enemy, false, result);
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies one buff to one target. Once the proc roll passes (it is not rolled before the
        /// hard tutorial is finished), the buff is drained to 0, so a later dodge or resist still
        /// spends the charge. Only the first call for a target creates its result entry; a later
        /// call returns at once if that target's affection is no longer none.
        /// </summary>
        private void AddBuff<T>(BattleCharacter self, T buff, float accuracy, BattleCharacter target, bool isFriend,
            TotalAttackResult result) where T : sBuff
        {
            if (TutorialManager.Instance.IsHardFinished)
                if (!buff.IsProc())
                    return;
            buff.CurrentEnergy = 0;

            CharacterAttackResult charResult = result.GetCharactResult(target);
            if (charResult != null)
            {
                if (charResult.Affection != TypeOfAffection.none)
                    return;
                if (charResult.Affection == TypeOfAffection.resisted && !buff.IsPositive())
                {

                    var spellDamage = buff as sSpellDamage;
                    if (spellDamage == null || spellDamage.durationTurns > 1)
                        return;
                }
            }
            else
            {
                charResult = result.AddResult(target);
                // Enemy checks run in this order: scripted tutorial affection, dodge, divine
                // shield, resist. The first one that triggers decides the target's affection.
                if (!isFriend)
                {
                    if (_tutorialTurn != null)
                    {
                        // An empty scripted result becomes affected. Any scripted affection other
                        // than none returns before the buff reaches the target.
                        if (string.IsNullOrEmpty(_tutorialTurn.attackResult)) {
                            charResult.Affection = TypeOfAffection.affected;
                        } else {
						    charResult.Affection = _tutorialTurn.attackResult.ParseToEnum<TypeOfAffection>();
                        }
                        if (charResult.Affection != TypeOfAffection.none)
                            return;
                    }

                    // Dodge is rolled only for spells with damage parts, against targets that are
                    // not stunned, after the hard tutorial. The chance is the target's dodge minus
                    // accuracy, so dodge 0.3 and accuracy 0.1 give 0.2.
                    if (!target.State.HasFlag(TypeOfStatusEffect.stunned) && ProvideDamage && TutorialManager.Instance.IsHardFinished)
                    {
                        float dodgeChance = target.DodgeChance - accuracy;
                        float dodgeRoll = UnityEngine.Random.value;

                        // Targets outside the player's field count consecutive dodges; any target
                        // that fails to dodge has its count reset to 0.
                        if (dodgeRoll < dodgeChance)
                        {
                            charResult.Affection = TypeOfAffection.dodge;
                            if (target.Field != CombatManager.Instance.PlayerField)
                            {
                                target.SetDodgedTimes(target.DodgedTimes + 1);
                            }
                            return;
                        }
                        target.SetDodgedTimes(0);
                    }

                    // A divine shield takes the whole hit and is removed at once; no resist roll
                    // follows.
                    if (target.State.HasFlag(TypeOfStatusEffect.divine))
                    {
                        charResult.Affection = TypeOfAffection.divine;
                        target.RemoveDivineShield();
                        return;
                    }

                    // During the tutorial the roll is forced to 2, which is above any resist value
                    // below 2, so nothing is resisted.
                    float resistRoll = UnityEngine.Random.value;
                    if (!TutorialManager.Instance.IsHardFinished)
                        resistRoll = 2;

                    // After a resist, positive buffs still go through, and so does a harmful
                    // damage part lasting at most one turn. Any other harmful buff stops here.
                    if (resistRoll < target.Defense.resist)
                    {
                        charResult.Affection = TypeOfAffection.resisted;
                        if (!buff.IsPositive())
                        {
                            var spellDamage = buff as sSpellDamage;
                            if (spellDamage == null || spellDamage.durationTurns > 1)
                                return;
                        }
                    }
                }
            }
            // Reached with the target's result entry, which the character update receives together
            // with the caster and this cast's _attackMod.
            target.AddBuff(buff, charResult, self, _attackMod);
        }

        #region Parts

        /// <summary>
        /// Keeps one part per effectId in each list, and in _allEffects as well. A part with a
        /// higher level replaces the existing one, also as priority part. A part with an equal or
        /// lower level is ignored, so the first part added wins a tie.
        /// </summary>
        private void AddMagicPart<T>(T part, List<T> parts) where T : sLeveled
        {
            // A null part is ignored, so the type switch in AddMagicPart(sMagicEffect) needs no
            // null check of its own.
            if (part == null)
                return;
            T bestOne = parts.FirstOrDefault(x => x.effectId == part.effectId);
            if (bestOne == null)
            {
                parts.Add(part);
                _allEffects.Add(part);

                CheckPriorityAndCooldown(part);
            }
            else
            {
                if (bestOne.level >= part.level)
                {
                    return;
                }
                // The swap keeps _allEffects in step with the kind list. Clearing a replaced
                // priority part lets CheckPriorityAndCooldown or a later PriorityPart read pick
                // its successor.
                parts.Remove(bestOne);
                _allEffects.Remove(bestOne);
                if (priorityPart == bestOne)
                    priorityPart = null;

                parts.Add(part);
                _allEffects.Add(part);
                CheckPriorityAndCooldown(part);
            }
        }

        /// <summary>
        /// A part takes over as priority only with a strictly higher priority, so among equal
        /// values the first added stays. A longer cooldown raises the maximum and refills the spell
        /// and every part to it; otherwise only the new part is filled to the current maximum. For
        /// example, parts with cooldowns 2 and then 3 both end at energy 3.
        /// </summary>
        private void CheckPriorityAndCooldown<T>(T part) where T : sLeveled
        {
            sMagicPart magicPart = part as sMagicPart;
            if (magicPart != null)
            {
                if (priorityPart == null || magicPart.priority > priorityPart.priority)
                {
                    priorityPart = magicPart;
                }
            }

            if (part.cooldown > _maxCooldown)
            {
                _maxCooldown = part.cooldown;
                _currentEnergy = _maxCooldown;

                foreach (sLeveled effect in _allEffects)
                {
                    effect.CurrentEnergy = _maxCooldown;
                }
            }
            else
            {
                part.CurrentEnergy = _maxCooldown;
            }
        }

        /// <summary>
        /// Entry point for raw data. Negative levels and unknown effectType strings are dropped,
        /// and the parsed type decides which part class SpellEffectsManager builds and which list
        /// receives it.
        /// </summary>
        public void AddMagicPart(sMagicEffect data)
        {
            if (data.level < 0)
                return;

            TypeOfMagicPart type;
            if (!data.effectType.TryParseToEnum<TypeOfMagicPart>(out type, true))
            {
                return;
            }
            switch (type)
            {
                case TypeOfMagicPart.critical:
                    sCritical critical = SpellEffectsManager.Instance.GetPart<sCritical>(data);
                    AddMagicPart(critical, criticals);
                    break;
                case TypeOfMagicPart.damage:
                    sSpellDamage damage = SpellEffectsManager.Instance.GetPart<sSpellDamage>(data);
                    AddMagicPart(damage, spellDamages);
                    break;

                case TypeOfMagicPart.damageBuff:
                    sDamageBuff damageBuff = SpellEffectsManager.Instance.GetPart<sDamageBuff>(data);
                    AddMagicPart(damageBuff, damageBuffs);
                    break;

                case TypeOfMagicPart.criticalBuff:
                    sCriticalBuff criticalBuff = SpellEffectsManager.Instance.GetPart<sCriticalBuff>(data);
                    AddMagicPart(criticalBuff, criticalBuffs);
                    break;

                case TypeOfMagicPart.defenseBuff:
                    sDefenseBuff defenseBuff = SpellEffectsManager.Instance.GetPart<sDefenseBuff>(data);
                    AddMagicPart(defenseBuff, defenseBuffs);
                    break;

                case TypeOfMagicPart.healthBuff:
                    sHealthBuff healthBuff = SpellEffectsManager.Instance.GetPart<sHealthBuff>(data);
                    AddMagicPart(healthBuff, healthBuffs);
                    break;

                case TypeOfMagicPart.attackMod:
                    sAttackMod attackMod = SpellEffectsManager.Instance.GetPart<sAttackMod>(data);
                    AddMagicPart(attackMod, attackMods);
                    break;

                case TypeOfMagicPart.statusEffect:
                    sStatusEffect statusEffect = SpellEffectsManager.Instance.GetPart<sStatusEffect>(data);
                    AddMagicPart(statusEffect, statusEffects);
                    break;

                case TypeOfMagicPart.initiativeBuff:
                    sInitiativeBuff initiativeBuff = SpellEffectsManager.Instance.GetPart<sInitiativeBuff>(data);
                    AddMagicPart(initiativeBuff, initiativeBuffs);
                    break;

                case TypeOfMagicPart.attackBuff:
                    sAttackBuff attackBuff = SpellEffectsManager.Instance.GetPart<sAttackBuff>(data);
                    AddMagicPart(attackBuff, attackBuffs);
                    break;

                case TypeOfMagicPart.revival:
                    sRevival revival = SpellEffectsManager.Instance.GetPart<sRevival>(data);
                    AddMagicPart(revival, revivals);
                    break;
            }
        }

        #endregion

        #region SelectPriority

        /// <summary>
        /// Returns the highest priority among alive parts, with ties keeping the earliest in list
        /// order. It returns null when the list is empty or no part is alive.
        /// </summary>
        private static T SelectPriority<T>(List<T> parts) where T : sMagicPart
        {
            T priority = null;
            foreach (T buff in parts)
            {
                if (!buff.IsAlive()) continue;
                if (priority == null || buff.priority > priority.priority)
                {
                    priority = buff;
                }
            }
            return priority;
        }

        /// <summary>
        /// Compares the best part of each kind in a fixed order using strict greater-than, so on
        /// equal priority a damage part beats buffs and a revival wins only with a strictly higher
        /// value. Criticals and attack modifiers are never candidates.
        /// </summary>
        private static sMagicPart SelectPriority(sMagicItem item)
        {
            sMagicPart priority = null;
            sMagicPart part;
            part = SelectPriority(item.spellDamages);
            if (part != null)
            {
                if (priority == null || part.priority > priority.priority)
                {
                    priority = part;
                }
            }

            part = SelectPriority(item.damageBuffs);
            if (part != null)
            {
                if (priority == null || part.priority > priority.priority)
                {
                    priority = part;
                }
            }

            part = SelectPriority(item.criticalBuffs);
            if (part != null)
            {
                if (priority == null || part.priority > priority.priority)
                {
                    priority = part;
                }
            }

            part = SelectPriority(item.defenseBuffs);
            if (part != null)
            {
                if (priority == null || part.priority > priority.priority)
                {
                    priority = part;
                }
            }

            part = SelectPriority(item.healthBuffs);
            if (part != null)
            {
                if (priority == null || part.priority > priority.priority)
                {
                    priority = part;
                }
            }

            part = SelectPriority(item.statusEffects);
            if (part != null)
            {
                if (priority == null || part.priority > priority.priority)
                {
                    priority = part;
                }
            }

            part = SelectPriority(item.initiativeBuffs);
            if (part != null)
            {
                if (priority == null || part.priority > priority.priority)
                {
                    priority = part;
                }
            }

            part = SelectPriority(item.attackBuffs);
            if (part != null)
            {
                if (priority == null || part.priority > priority.priority)
                {
                    priority = part;
                }
            }

            part = SelectPriority(item.revivals);
            if (part != null)
            {
                if (priority == null || part.priority > priority.priority)
                {
                    priority = part;
                }
            }
            return priority;
        }

        #endregion
    }
}
