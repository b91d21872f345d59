/*
 * Manages skill upgrades: a catalog of upgrades with per-level data, plus a matrix giving each
 * character four slots (main1, main2, special1, special2). A player's progress is a list of
 * sAppliedUpgrade pairs, each holding an upgrade id and the level reached. SkillUpgrades builds
 * one SkillUpgrade per slot from the matrix and that list, and writes level increases back into
 * the same list objects. Applied effects are merged by effect id, keeping the highest effect
 * level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace BAT {
    public class UpgradesManager : Singleton<UpgradesManager>, IConfigManager
    {
        [Serializable]
        public class sUpgradesManager        
        {
            public List<sUpgrade> upgrades = new List<sUpgrade>();
            public List<sUpgradeMatrix>  matrix = new List<sUpgradeMatrix>();
        }

        [SerializeField] sUpgradesManager sData;

        public object SaveToConfig() { return sData; }
        public void Init(object data) { sData = data as sUpgradesManager; }

        public string ConfigName => "upgrades";
        public Type DataType => typeof(sUpgradesManager);

        public sUpgradeMatrix GetMatrix(string characterId)
        {
            // A missing character only logs a warning; callers receive null.
            var data = sData.matrix.FirstOrDefault(x => x.characterId == characterId);
            if (data == null)
                Debug.LogWarning($"{ConfigName}: no upgrade matrix for character id \"{characterId}\"");
            return data;
        }

        public sUpgrade GetUpgradeData(string upgradeId)
        {
            var data = sData.upgrades.FirstOrDefault(x => x.upgradeId == upgradeId);
            if (data == null)
                Debug.LogWarning($"{ConfigName}: no upgrade Data for upgradeId id \"{upgradeId}\"");
            return data;
        }

        /// <summary>
        /// Moves each applied upgrade from its slot in the previous character's matrix to the same
        /// slot in the new one, rewriting upId in place and keeping the level. Example: previous
        /// main2 "a2", new main2 "b2" turns {upId "a2", level 3} into {"b2", 3}. An id found in no
        /// previous slot is left as it is.
        /// </summary>
        public void ChangeCharacterUpgrades(List<sAppliedUpgrade> applied, string previosCharId, string newCharId)
        {
            var matrixPrev = GetMatrix(previosCharId);
            var matrixNew = GetMatrix(newCharId);
            for (int i = 0; i < applied.Count; i++)
            {
                var app = applied[i];
                // The slots are checked in order, so if one id fills two slots of the previous
                // matrix, the first slot wins.
                if (matrixPrev.main1 == app.upId)
                    applied[i].upId = matrixNew.main1;
                else if (matrixPrev.main2 == app.upId)
                    applied[i].upId = matrixNew.main2;
                else if (matrixPrev.special1 == app.upId)
                    applied[i].upId = matrixNew.special1;
                else if (matrixPrev.special2 == app.upId)
                    applied[i].upId = matrixNew.special2;
            }
        }

        public List<sMagicEffect> GetAppliedEffects(List<sAppliedUpgrade> applied)
        {
            var result = new List<sMagicEffect>();
            foreach (var app in applied)
            {
                // Unknown upgrade ids are skipped; GetUpgradeData has already logged a warning.
                var appliedUp = GetUpgradeData(app.upId);
                if (appliedUp == null) continue;
                foreach (var appliedUpLvl in appliedUp.levels) // сравнивая с текущим уровнем последовательно обходим все возможные апгрейды
                {
                    // Every level at or below the applied level contributes, not only the top one;
                    // e.g. applied level 2 takes levels 1 and 2.
                    if (appliedUpLvl.lvl > app.level)
                        continue;// апгрейд не достигнут еще
                    foreach (var directUpgrade in appliedUpLvl.directUpgrades) // апгрейд достигнут
                    {
                        // Effects merge by effectId across all applied upgrades, not per upgrade.
                        // For example, effect "x" at level 1 from upgrade A and at level 3 from
                        // upgrade B give one entry at level 3.
                        var cachedUpgrade = result.FirstOrDefault(x => x.effectId == directUpgrade.effectId);
                        if (cachedUpgrade == null)
                        {
                            cachedUpgrade = SData.Copy(directUpgrade);
                            result.Add(cachedUpgrade); // при первой проверке добавляем все значения в результат
                            continue;
                        }
                        else
                        {
                            if (cachedUpgrade.level < directUpgrade.level) // при последующих проверках получаем эффект с max значением level, чтобы избежать холостых апгрейдов
                                cachedUpgrade.level = directUpgrade.level;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The resulting applied list holds exactly the four slot ids of this character's matrix,
        /// in slot order. Each carries the Level that the given upgrades report, and a slot without
        /// profile data reports 0.
        /// </summary>
        public SkillUpgrades GetNormalizedUpgrades(string characterId, SkillUpgrades upgrades)
        {
            var list = new List<sAppliedUpgrade>();
            var matrix = GetMatrix(characterId);
            var up = new sAppliedUpgrade
            {
                upId = matrix.main1,
                level = upgrades.Main1.Level
            };
            list.Add(up);
            up = new sAppliedUpgrade
            {
                upId = matrix.main2,
                level = upgrades.Main2.Level
            };
            list.Add(up);
            up = new sAppliedUpgrade
            {
                upId = matrix.special1,
                level = upgrades.Special1.Level
            };
            list.Add(up);
            up = new sAppliedUpgrade
            {
                upId = matrix.special2,
                level = upgrades.Special2.Level
            };
            list.Add(up);
            return new SkillUpgrades(characterId, list);
        }

        // получить список всех возможных улучшений
        List<sMagicUpgrade> GetPossibleUpgrades(string matrixCell, int playerLevel)
        {
            if (string.IsNullOrEmpty(matrixCell)) return new List<sMagicUpgrade>();

            var result = new List<sMagicUpgrade>();
            var data = GetUpgradeData(matrixCell);
            if (data == null)
                return result;

            foreach (var level in data.levels)
            {
                if (level.lvlAvailable > playerLevel)
                    continue;// ячейка заблокирована на уровне игрока, следовательно магический эффект недоступен для использования
            }

            return result;
        }
    }

    /// <summary>
    /// upId names a catalog sUpgrade. IncreaseLevel creates an entry at level 1 and then increments
    /// it, and SkillUpgrade.Level reads that value.
    /// </summary>
    [Serializable]
    public class sAppliedUpgrade : ISData
    {
        public string upId;
        public int level;
    }


    /// <summary>
    /// One upgrade level: lvl is its number, spellPoints its cost and lvlAvailable the minimum
    /// player level, as IsCanUpgrade and GetUsedSkillPoints use them.
    /// </summary>
    [Serializable]
    public class sMagicUpgrade
    {
        public int lvl;
        public int spellPoints;
        public int lvlAvailable;
        public List<sMagicEffect> directUpgrades = new List<sMagicEffect>(); // апргейды 
    }

    /// <summary>
    /// Each slot field holds an upgradeId that is resolved through GetUpgradeData.
    /// </summary>
    [Serializable]
    public class sUpgradeMatrix
    {
        public string characterId;
        public string main1;
        public string main2;

        public string special1;
        public string special2;
    }

    /// <summary>
    /// состояние upgrade в профиле игрока
    /// </summary>
    public class SkillUpgrade
    {
        public string DataId => _data.upgradeId;
        // текущий уровень улучшения в профиле
        public int Level => _playerData == null ? 0 : _playerData.level;
        // максимальный уровень улучшения согласно каталогу
        public int MaxLevel { get; private set; }
        // когда апрейд не достигнут выдает данные на следующий level
        public sMagicUpgrade NextLevelUpgrade
        {
            get
            {
                // The cache is keyed by level number. If Level goes from 1 to 2, the cached
                // level-2 data no longer equals nextLvl 3 and is fetched again. At MaxLevel the
                // lookup gives null, so it reruns on every read.
                int nextLvl = Level + 1;
                if (_nextLevelUpgrade == null || _nextLevelUpgrade.lvl != nextLvl)
                    _nextLevelUpgrade = GetLevelUpgrade(nextLvl);
                return _nextLevelUpgrade;
            }
        }
        // данные по текущему уровню, выдается результат из кэша, если кэш не соответствует - обновляется
        public sMagicUpgrade CurrentLevelUprade
        {
            get
            {
                int currentLvl = Level;
                if (currentLvl == 0) return null;

                if (_currentLevelUprade == null || _currentLevelUprade.lvl != currentLvl)
                    _currentLevelUprade = GetLevelUpgrade(currentLvl);
                return _currentLevelUprade;
            }
        }

        public sMagicUpgrade GetLevelUpgrade(int level)
        {
            // Levels are matched by lvl value, not list position, so their catalog order does not
            // matter; a missing number yields null.
            return _data.levels.FirstOrDefault(x => x.lvl == level);
        }

        /// <summary>
        /// Looks only at the next level: at Level 2 it checks level 3's lvlAvailable and
        /// spellPoints, and equal values pass.
        /// </summary>
        public bool IsCanUpgrade(int playerLevel, int spellPointsBalance)
        {
            var newLvl = NextLevelUpgrade;
            if (newLvl == null) // уже достигнут MaxLevel
                return false;
            if (newLvl.lvlAvailable > playerLevel) // требуемый player лвл не отвечает минимальным требованиям
                return false;
            if (newLvl.spellPoints > spellPointsBalance) // требуемое количество spellPoints больше того, что есть
                return false;
            return true;
        }

        public int GetUsedSkillPoints()
        {
            int curLvl = Level;
            int pntsSpend = 0;
            // Sums the cost of every reached level; costs 1, 2 and 3 at Level 3 give 6. Every
            // level from 1 to Level must exist in the catalog.
            for (int i = 1; i <= curLvl; i++)
            {
                var lvl = GetLevelUpgrade(i);
                pntsSpend += lvl.spellPoints;
            }

            return pntsSpend;
        }

        /// <summary>
        /// Merges into the caller's list, so SkillUpgrades can pool all four slots. An effectId
        /// already present only has its level raised, never lowered.
        /// </summary>
        public void GetAppliedEffects(List<sMagicEffect> currentList)
        {
            for (int i = 1; i <= Level; i++)
            {
                var lvl = GetLevelUpgrade(i);
                foreach (var directUpgr in lvl.directUpgrades)
                {
                    var cachedUpgrade = currentList.FirstOrDefault(x => x.effectId == directUpgr.effectId);
                    if (cachedUpgrade == null)
                    {
                        cachedUpgrade = SData.Copy(directUpgr);
                        currentList.Add(cachedUpgrade); // при первой проверке добавляем все значения в результат
                        continue;
                    }
                    else
                    {
                        if (cachedUpgrade.level < directUpgr.level) // при последующих проверках получаем эффект с max значением level, чтобы избежать холостых апгрейдов
                            cachedUpgrade.level = directUpgr.level;
                    }
                }
            }
        }

        
        public void SetApplied(sAppliedUpgrade appliedData)
        {
            _playerData = appliedData;
        }

        /// <summary>
        /// _playerData may be null. When set, it is the same object held in SkillUpgrades' applied
        /// list, so level changes made there show in Level at once.
        /// </summary>
        sUpgrade _data;
        sAppliedUpgrade _playerData;
        sMagicUpgrade _nextLevelUpgrade; // кэш
        sMagicUpgrade _currentLevelUprade; // кэш

        public SkillUpgrade(sUpgrade upgradeData, sAppliedUpgrade appliedData)
        {
            _data = upgradeData;
            _playerData = appliedData;
            // MaxLevel is fixed at construction from the largest lvl; an upgrade with no levels
            // makes Max throw.
            MaxLevel = _data.levels.Max(x => x.lvl);
        }
    }
    /// <summary>
    /// единица контроллера скиллов
    /// </summary>
    public class SkillUpgrades
    {
        public SkillUpgrade Main1 { get; private set; }
        public SkillUpgrade Main2 { get; private set; }

        public SkillUpgrade Special1 { get; private set; }
        public SkillUpgrade Special2 { get; private set; }

        public SkillUpgrades(string characterId, List<sAppliedUpgrade> appliedUpgrades)
        {
            // The list is kept by reference, so IncreaseLevel, Reset and ChangeCharacter also
            // change the caller's list.
            _appliedUpgrades = appliedUpgrades;
            _characterId = characterId;
            Init();
        }

        sUpgradeMatrix _matrix;
        string _characterId;
        readonly List<sAppliedUpgrade> _appliedUpgrades;
        readonly List<SkillUpgrade> _upgrades = new List<SkillUpgrade>();
        private void Init()
        {
            // Rebuilds all four slots from the current matrix. It runs again after each character
            // change or reset, so the slots match _appliedUpgrades.
            _upgrades.Clear();
            _matrix = UpgradesManager.Instance.GetMatrix(_characterId);
            Main1 = CreateUpgrade(_matrix.main1);
            _upgrades.Add(Main1);

            Main2 = CreateUpgrade(_matrix.main2);
            _upgrades.Add(Main2);

            Special1 = CreateUpgrade(_matrix.special1);
            _upgrades.Add(Special1);

            Special2 = CreateUpgrade(_matrix.special2);
            _upgrades.Add(Special2);
        }

        SkillUpgrade CreateUpgrade(string upgradeId)
        {
            var data = UpgradesManager.Instance.GetUpgradeData(upgradeId);
            // An unknown upgrade id leaves that slot property null, and the null is still added to
            // _upgrades.
            if (data == null) return null;
            var appliedData = _appliedUpgrades.FirstOrDefault(x => x.upId == upgradeId);
            return new SkillUpgrade(data, appliedData);
        }

        public bool IsCanUpgrade(int playerLevel, int spellPointsBalance)
        {
            return _upgrades.Any(x => x.IsCanUpgrade(playerLevel, spellPointsBalance));
        }

        public void ChangeCharacter(string characterId)
        {
            // Order matters: ids are remapped while _characterId still names the old character,
            // and only then does Init rebuild the slots from the new matrix.
            UpgradesManager.Instance.ChangeCharacterUpgrades(_appliedUpgrades, _characterId, characterId);
            _characterId = characterId;
            Init();
        }

        public void Reset()
        {
            // Clearing drops every profile entry, so after Init each slot reports Level 0.
            _appliedUpgrades.Clear();
            Init();
        }

        public int GetUsedSpellPoints()
        {
            return _upgrades.Sum(x => x.GetUsedSkillPoints());
        }

        public List<sMagicEffect> GetAppliedEffects()
        {
            var result = new List<sMagicEffect>();
            foreach (var upg in _upgrades)
            {
                upg.GetAppliedEffects(result);
            }
            return result;
        }

        public void IncreaseLevel(SkillUpgrade upgrade)
        {
            // A first level adds a new profile entry at 1 and binds it to the slot. Later levels
            // increment the bound entry in place, e.g. 2 becomes 3. Limits are checked by
            // IsCanUpgrade, not here.
            if (upgrade.Level == 0)
            {
                var newApp = new sAppliedUpgrade
                {
                    upId = upgrade.DataId,
                    level = 1
                };
                _appliedUpgrades.Add(newApp);
                upgrade.SetApplied(newApp);
            }
            else
            {
                var appliedUp = _appliedUpgrades.First(x => x.upId == upgrade.DataId);
                appliedUp.level++;
            }
        }
    }
}
