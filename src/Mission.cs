/*
 * Runs one mission as an ordered chain of encounter parts. Init takes effect once: it normalizes
 * the module list with AnalyzeMission, activates the start zone, builds one component per module,
 * places the player party and the first battle's enemies, then starts the first part whose Init
 * succeeds. Each part's StateChanged goes through OnModuleStateChanged into UpdateModules, which
 * either starts the next part or sets the mission State; the State setter sends analytics and
 * raises StateChanged. When the current part moves on from a battle, that battle's enemies are
 * replaced by the next battle's. Player health minima feed CalculateResult, and enemy kills fill
 * ProgressReward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BAT.Tutorial;
using MelviZa;
using UnityEngine;

namespace BAT
{
    public class Mission : Singleton<Mission>, IDataUser<sMission>
    {
        public Transform BattlePart;
        public Battlefield PlayerField;
        public Battlefield EnemyField;
        public SkeletonAnimationsPool TeleportPool;
        public Transform ZonesRoot;


        /// <summary>
        /// Built parts in run order. A part's index here decides which part runs after it and what
        /// GetModuleAfter finds.
        /// </summary>
        [SerializeField] private readonly List<EncounterPart> _modules = new List<EncounterPart>();
        public List<BattleCharacter> PlayerCommand = new List<BattleCharacter>();
        public List<BattleCharacter> EnemyCommand = new List<BattleCharacter>();
        /// <summary>
        /// Lowest NormalizedHealth seen for each player character, keyed by InstanceId. A character
        /// gets an entry only after its health changes at least once, so one that is never hit has
        /// no entry and counts as unhurt in CalculateResult.
        /// </summary>
        private readonly Dictionary<string, float> _minHealth = new Dictionary<string, float>();


        /// <summary>
        /// Enemy placements handed to EnemyField. They are filled together with EnemyCommand and
        /// cleared in DestroyOld.
        /// </summary>
        private List<CharacterPosition> _enemies = new List<CharacterPosition>();
        private TypeOfPartState _state;
        private TypeOfMission _missionType = TypeOfMission.dungeon;

        private MissionCharacterResources _missionCharResources;

        private sTotalReward _progressReward;

        private EncounterPart PreviousModule { get; set; }
        private EncounterPart _currentModule;
        private MissionLocation _currentZone;

        private sMission _data;
        private bool _isCompleted;

        #region Data for Battle

        /// <summary>
        /// Target damage that SetEnemyHpDmg scales each enemy's damage from. For mission types
        /// other than dungeon and tutorial, SetAverageData rewrites the stored value from the
        /// player party before any enemy is built.
        /// </summary>
        private int Dmg
        {
            get { return _data.DMG; }
        }

        /// <summary>
        /// Target health that SetEnemyHpDmg scales each enemy's maximum health from. It is
        /// rewritten by SetAverageData in the same cases as Dmg.
        /// </summary>
        private int Hp
        {
            get { return _data.HP; }
        }

        #endregion

        public string MissionId
        {
            get { return _data.missionId; }
        }

        public bool IsCompleted
        {
            get { return _isCompleted; }
        }

        public TypeOfPartState State
        {
            get { return _state; }
            // Assigning the current value again returns early, so analytics and StateChanged fire
            // once per real transition.
            private set
            {
                if (_state == value)
                {
                    return;
                }
                _state = value;

                // A loss during a battle part also reports that part's module id. Every other
                // transition reports only the mission id.
                if (_state == TypeOfPartState.lost && CurrentModule != null &&
                    CurrentModule.ModuleInfo.moduleType == TypeOfMissionModule.battle.ToString())
                {
                    AnalyticsWrapper.ProgressionEvent(_state, "mission", MissionId, CurrentModule.ModuleInfo.moduleId);
                }
                else
                {
                    AnalyticsWrapper.ProgressionEvent(_state, "mission", MissionId);
                }

                // Both end states log one event per player character, recording whether it
                // survived.
                if (_state == TypeOfPartState.lost || _state == TypeOfPartState.finished)
                {
                    foreach (var character in PlayerCommand)
                    {
                        AnalyticsWrapper.DesignEvent("use_character", character.DataId, character.IsAlive ? "alive" : "dead", MissionId, _state.ToString(), 0f);
                    }
                }

                OnMissionStateChanged(_state);
            }
        }



        protected override void Awake()
        {
            // Paired with the unsubscribe in OnDestroy.
            GameManager.Instance.SabreAspectRatio += OnSabreAspectRatio;
        }

        private void OnSabreAspectRatio()
        {
            // Scales the battle area down to 80% when that aspect-ratio notification arrives.
            BattlePart.transform.localScale = new Vector2(0.8f, 0.8f);
        }

        public event TypedEventHandler<Mission, TypeOfPartState> StateChanged;

        private void OnMissionStateChanged(TypeOfPartState newState)
        {
            var handler = StateChanged;
            if (handler != null) handler(this, newState);
        }

        private MissionCharacterResources MissionCharResources
        {
            get
            {
                if (_missionCharResources == null)
                {
                    // Found lazily. The true argument includes inactive children, so the component
                    // is found even while its object is disabled.
                    _missionCharResources = GetComponentInChildren<MissionCharacterResources>(true);
                }
                return _missionCharResources;
            }
        }


        #region Start / Init Level

        private bool _isInited;
        private bool _isPaused;
        private bool _isStopped;

        /// <summary>
        /// While paused, module state changes are still reported through ModuleStateChanged but the
        /// mission does not advance.
        /// </summary>
        public bool IsPaused
        {
            private get { return _isPaused; }
            set
            {
                _isPaused = value;
                // Unpausing runs UpdateModules once, so a part that finished or was lost during
                // the pause is acted on now.
                if (!_isPaused) UpdateModules();
            }
        }

        public void Init(sMission data)
        {
            // A second call, even with other data, is ignored.
            if (_isInited) return;
            _isInited = true;

            _isCompleted = PlayerManager.Instance.IsMissionCompleted(data.missionId);
            _data = data;

            // An unknown missionType is logged and treated as dungeon, which also makes
            // SetAverageData keep the data's HP and DMG.
            if (!StringExt.TryParseToEnum(_data.missionType, out _missionType, true))
            {
                Debug.LogWarningFormat("Incorrect missionType for mission\"{0}\"", _data.missionId);
                _missionType = TypeOfMission.dungeon;
            }

            CombatManager.Instance.OwnerMission = this;

            // An empty mission ends at once. Fields, parties and enemies are never set up, and
            // State goes from its default straight to finished.
            if (_data.modules.Count == 0)
            {
                Debug.Log("EMPTY mission. Id: " + _data.missionId);
                State = TypeOfPartState.finished;
                return;
            }

            // AnalyzeMission rewrites _data.modules in place, adding and removing teleport steps,
            // so CreateModules must run after it.
            AnalyzeMission(_data);
            // Same "location_index" form that AnalyzeMission starts from, so a changeLocation to
            // this zone has already been dropped from the list.
            var zoneId = string.Format("{0}_{1}", _data.location, _data.locationIndex);
            ActivateZone(zoneId);

            CreateModules();

            PlayerField.Init();
            EnemyField.Init();

            // Tutorials take their fixed party from the mission data. Every other type builds the
            // party from the player's session.
            if (_data.missionType == TypeOfMission.tutorial.ToString())
            {
                InitSpecial();
            }
            else
            {
                InitPlayerCommand();
            }

            // Must follow party placement because it averages PlayerCommand stats. InitEnemies
            // must follow it because enemy stats are scaled from Hp and Dmg.
            SetAverageData();
            // CurrentModule is still null here, so GetModuleAfter searches from index 0 and the
            // first battle's enemies are placed before any part starts.
            InitEnemies();

            // Must precede ActivateNextModule, which does nothing unless the mission is in
            // progress.
            State = TypeOfPartState.inProgress;
            ActivateNextModule();
        }

        private void CreateModules()
        {
            // Entries that build no component are left out, so _modules can be shorter than
            // _data.modules: none entries, and dialog and narration on a completed mission.
            _modules.Clear();
            foreach (var moduleInfo in _data.modules)
            {
                CreateModule(moduleInfo);
            }
        }

        /// <summary>
        /// Releases the current zone back to the pool under its name, then takes the zone for
        /// zoneId from the pool under ZonesRoot. If the pool has none, the miss is logged and
        /// CurrentZone is not reassigned.
        /// </summary>
        public void ActivateZone(string zoneId)
        {
            if (CurrentZone != null)
            {
                MelviZa.PoolObjects.Release(CurrentZone, CurrentZone.name);
            }
            var newZone = MelviZa.PoolObjects.Get<MissionLocation>(zoneId, ZonesRoot);
            if (newZone == null)
            {
                Debug.LogWarningFormat("No mission zone for id = \"{0}\"", zoneId);
                return;
            }
            newZone.transform.position = Vector3.zero;
            // The name doubles as the pool key that the next call releases this zone with.
            newZone.name = zoneId;
            CurrentZone = newZone;
        }

        /// <summary>
        /// Counts all battle parts into battlesAll. battlesCurrent is the 1-based rank of
        /// currentModule among battles when it is a battle, or otherwise the number of battles
        /// before it. For [enemyIn, battle A, enemyIn, battle B]: battle B gives 2 of 2, and the
        /// enemyIn before B gives 1 of 2. If currentModule is not in the list, every battle counts
        /// as before it.
        /// </summary>
        public void GetBattlePosition(EncounterPart currentModule, out int battlesCurrent, out int battlesAll)
        {
            battlesAll = 0;
            battlesCurrent = 0;
            bool isCurrent = false;

            foreach (var module in _modules)
            {
                if (!isCurrent)
                    if (module == currentModule)
                    {
                        isCurrent = true;

                        if (module.ModuleInfo.moduleType == TypeOfMissionModule.battle.ToString())
                        {
                            battlesCurrent++;
                        }
                    }

                if (module.ModuleInfo.moduleType != TypeOfMissionModule.battle.ToString()) continue;
                battlesAll++;

                if (!isCurrent)
                {
                    battlesCurrent++;
                }
            }

            // A part before the first battle reads as battle 1 rather than 0.
            if (battlesCurrent == 0) battlesCurrent = 1;
        }

        /// <summary>
        /// Returns 0 unless the mission finished. Otherwise it returns 3 when no minimum fell below
        /// 0.5, and 2 when fewer than three fell below 0.3 and fewer than two reached zero;
        /// anything else is 1. Example: minima 0.6, 0.25 and 0.0 give two below 0.5, two below 0.3
        /// and one at zero, so the result is 2.
        /// </summary>
        public int CalculateResult()
        {
            if (State != TypeOfPartState.finished) return 0;

            int zeroHealthCount = 0;
            int lowHealthCount = 0;
            int halfHealthCount = 0;
            foreach (var minHealth in _minHealth.Values)
            {
                if (minHealth < 0.5f)
                {
                    halfHealthCount++;
                }

                if (minHealth < 0.3f)
                {
                    lowHealthCount++;
                }

                // Zero is tested with a tolerance instead of exact float equality.
                if (Math.Abs(minHealth) < 0.000001f)
                {
                    zeroHealthCount++;
                }
            }

            if (halfHealthCount == 0)
            {
                return 3;
            }

            if (lowHealthCount < 3 && zeroHealthCount < 2)
            {
                return 2;
            }

            return 1;
        }

        public BattleCharacter GetCharacterPrefab(string viewId)
        {
            return MissionCharResources.GetPrefab(viewId);
        }

        private BattleCharacter GetCharacterInstance(string dataId)
        {
            // The mission location is passed as the zone, so the character view can differ by
            // location.
            return MissionCharResources.GetCharacterInstance(dataId, _data.location);
        }

        #region PlayerCommand

        /// <summary>
        /// Scans the four party cells and skips locked and free ones. The player cell takes the
        /// main character's id and the other cells take the party's ids. Every character is
        /// normalized to level 1 and gets no effects, no equipment and an empty upgrade set.
        /// </summary>
        private void InitSpecial()
        {
            var party = _data.party;
            var list = new List<CharacterPosition>();
            for (var i = 0; i < 4; i++)
            {
                if (party.IsLocked(i) || party.IsFree(i)) continue;

                string charId = party.IsPlayer(i) ? PlayerManager.Instance.MainCharacter.dataId : party.GetCharacterId(i).characterId;

                sCharacter sCharacter = CharacterManager.Instance.GetNormalized(charId, 1);

                CharacterPosition command = new CharacterPosition()
                {
                    BCharacter = InitPlayerChar(sCharacter, null, null)
                };
                command.BCharacter.Upgrades = new SkillUpgrades(charId, new List<sAppliedUpgrade>());

                command.CellNumber = i;
                list.Add(command);
            }

            PlayerField.PlaceCommand(list);
        }
        //для туториала
        public void TutorialAddPlayer(int position = 0)
        {
            sCharacter sCharacter = PlayerManager.Instance.MainCharacter;

            CharacterPosition command = new CharacterPosition()
            {
                BCharacter = InitPlayerChar(sCharacter, null, null)
            };

            command.BCharacter.Upgrades = PlayerManager.Instance.Upgrades;

            command.CellNumber = position;
            PlayerField.PlaceCharacter(command);

            var playerInMissionInfo = new sModuleInfo()
            {
                moduleType = TypeOfMissionModule.playerIn.ToString()
            };
            var playerGO = new GameObject();
            playerGO.transform.SetParent(transform, false);
            playerGO.name = string.Format("{0}_{1}", playerInMissionInfo.moduleType, playerInMissionInfo.moduleId);
            var tutorialPlayerPart = playerGO.AddComponent<TutorialPlayerIn>();
            tutorialPlayerPart.TeleportType = TeleportPart.TypeOfTeleport.In;
            tutorialPlayerPart.ModuleInfo = playerInMissionInfo;
            // With no current part, IndexOf gives -1 and the part is inserted at the front.
            var indexOfCurrentModule = _modules.IndexOf(_currentModule);
            _modules.Insert(indexOfCurrentModule + 1, tutorialPlayerPart);
            tutorialPlayerPart.Parent = this;
            tutorialPlayerPart.StateChanged += OnModuleStateChanged;
        }
        //конец туториала

        private void InitPlayerCommand()
        {
            var playerManager = PlayerManager.Instance;

            var equips = new List<sEquipment>();

            var session = PlayerManager.Instance.Command;

            // Null when the player is not in the session. Then effects are empty, teammates are
            // level 1 and no gear is handed out.
            var playerSession = session.FirstOrDefault(x => x.playerId == playerManager.PlayerId);

            var effects = playerSession == null ? new List<sMagicEffect>() : playerManager.Upgrades.GetAppliedEffects();

            int playerLevel = playerSession != null ? PlayerManager.Instance.CurrentLevel : 1;

            //Добавляем оружия//
            var equipsData = new List<EquipData>();

            var commands = new List<CharacterPosition>();

            var equipInventory = PlayerManager.Instance.EquipmentInventory;
            var totalEquipLevels = 0;
            if (playerSession != null)
            {
                foreach (var equip in equipInventory.Active)
                {
                    var activeSlot = equipInventory.ActiveSlots.FirstOrDefault(x => x.itemId == equip.DataId);

                    // Every active item adds its level to the sum, even one without an active
                    // slot, while only slotted items are counted below. For example, levels 3, 5
                    // and an unslotted 4 give a sum of 12 over 2 items, so the average is 6.
                    totalEquipLevels += equip.Slot.level;
                    if (activeSlot == null) continue;
                    
                    var equipData = new EquipData()
                    {
                        SlotType = activeSlot.slotId,
                        EquipLevel = equip.Slot.level,
                    };
                    
                    equipsData.Add(equipData);
                }
                
                sCharacter sCharacter = SData.Copy(PlayerManager.Instance.MainCharacter);

                CharacterPosition command = new CharacterPosition()
                {
                    BCharacter = InitPlayerChar(sCharacter, effects, equipInventory.Active.Select(x => x.EquipData).ToList())
                };

                command.BCharacter.Upgrades = playerManager.Upgrades;

                command.CellNumber = playerSession.position;
                commands.Add(command);
            }

            // Falls back to level 1 when no slotted item exists, which also avoids dividing by
            // zero.
            int averageLevelForItem = equipsData.Count == 0 ? 1 : Mathf.RoundToInt((float)totalEquipLevels / equipsData.Count);

            foreach (var equipment in equipsData)
            {
                var equip = ItemsManager.Instance.GetGeneric(equipment.SlotType, averageLevelForItem);
                // Slot types with no generic item at that level are skipped.
                if (equip == null) continue;
                equips.Add(equip);
            }


            // Every teammate receives the same equips list.
            foreach (var command in session)
            {
                if (command == playerSession)
                    continue;

                var charId = command.charId;
                sCharacter sCharacter = CharacterManager.Instance.GetNormalized(charId, playerLevel);

                var upgrades = UpgradesManager.Instance.GetNormalizedUpgrades(charId, playerManager.Upgrades);

                CharacterPosition charPosition = new CharacterPosition()
                {
                    BCharacter = InitPlayerChar(sCharacter, upgrades.GetAppliedEffects(), equips)
                };

                charPosition.BCharacter.Upgrades = upgrades;

                charPosition.CellNumber = command.position;
                commands.Add(charPosition);
            }



            PlayerField.PlaceCommand(commands);
        }

        /// <summary>
        /// Shared by the tutorial and normal parties. The instance joins PlayerCommand and reports
        /// health changes into _minHealth.
        /// </summary>
        private BattleCharacter InitPlayerChar(sCharacter sCharact, List<sMagicEffect> effects, List<sEquipment> equipsData)
        {
            var charBattle = MissionCharResources.GetCharacterInstance(sCharact.dataId, _data.location);
            charBattle.Init(sCharact, effects, equipsData);
            PlayerCommand.Add(charBattle);
            charBattle.HealthChanged += OnHealthChanged;

            return charBattle;
        }

        /// <summary>
        /// The first change stores the current normalized health, and later changes keep the
        /// lowest. Example: 0.8, then 0.4, then 0.9 leaves 0.4.
        /// </summary>
        private void OnHealthChanged(BattleCharacter character, int previousValue, int newValue)
        {
            if (_minHealth.ContainsKey(character.InstanceId))
            {
                if (_minHealth[character.InstanceId] > character.NormalizedHealth)
                {
                    _minHealth[character.InstanceId] = character.NormalizedHealth;
                }
            }
            else
            {
                _minHealth.Add(character.InstanceId, character.NormalizedHealth);
            }
        }

        /// <summary>
        /// Dungeon and tutorial missions keep the HP and DMG from their data and only log them.
        /// </summary>
        private void SetAverageData()
        {
            if (MissionType == TypeOfMission.dungeon || MissionType == TypeOfMission.tutorial)
            {
                Debug.LogFormat("MissionId: {0}, missionType: {1},  targetDMG: {2}, targetHP: {3}", _data.missionId, _data.missionType, _data.HP, _data.DMG);
                return;
            }

            var sumPlayersHP = 0;
            var sumPlayersDMG = 0;

            foreach (var character in PlayerCommand)
            {
                sumPlayersDMG += character.Damage.minDmg;
                sumPlayersDMG += character.Damage.maxDmg;
                sumPlayersHP += character.Health.healthMax;
            }
            // The sum holds min plus max per character, so multiplying by 0.5 averages the
            // midpoints. Example: damage 10–20 and 6–14 sum to 50, giving 50 × 0.5 / 2 = 12.5.
            // Health maxima of 100 and 80 average to 90.
            var avgMulSumPlayersDMG = sumPlayersDMG * 0.5f / PlayerCommand.Count;
            var avgSumPlayersHP = (float)sumPlayersHP / PlayerCommand.Count;

            _data.HP = Mathf.CeilToInt(avgMulSumPlayersDMG);
            _data.DMG = Mathf.CeilToInt(avgSumPlayersHP);

            Debug.LogFormat("MissionId: {0}, missionType: {1},  targetDMG: {2}, targetHP: {3}", _data.missionId, _data.missionType, _data.HP, _data.DMG);
        }
        #endregion

        #region Module State

        /// <summary>
        /// ModuleStateChanged is raised for every change, even while paused. Only advancing waits
        /// for the pause to end.
        /// </summary>
        protected virtual void OnModuleStateChanged(EncounterPart module, TypeOfPartState prevState,
                                                    TypeOfPartState newState)
        {
            OnModuleStateChanged(module);
            if (IsPaused) return;
            UpdateModules();
        }

        /// <summary>
        /// Maps the current part's state onto the mission. A finished last part finishes the
        /// mission, a finished earlier part starts the next, a lost part loses it, and idle changes
        /// nothing.
        /// </summary>
        private void UpdateModules()
        {
            if (_currentModule == null) return;

            switch (_currentModule.State)
            {
                case TypeOfPartState.inProgress:
                    State = TypeOfPartState.inProgress;
                    break;
                case TypeOfPartState.finished:
                    if (_currentModule == _modules.Last())
                    {
                        State = TypeOfPartState.finished;
                    }
                    else
                    {
                        ActivateNextModule();
                    }

                    break;
                case TypeOfPartState.lost:
                    State = TypeOfPartState.lost;
                    break;
                case TypeOfPartState.idle:
                    break;
                default:
                    // Any state value not listed above throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion


        /// <summary>
        /// Creates a child GameObject named "type_id" and adds the component for the module type.
        /// Any data the part needs is fetched by moduleId. The part is then registered: ModuleInfo,
        /// list position, Parent and the StateChanged subscription.
        /// </summary>
        private void CreateModule(sModuleInfo moduleInfo)
        {
            var manager = MissionManager.Instance;
            var moduleGO = new GameObject();
            moduleGO.transform.SetParent(transform, false);
            moduleGO.name = string.Format("{0}_{1}", moduleInfo.moduleType, moduleInfo.moduleId);
            // ParseToEnum is applied without a fallback; AnalyzeMission has already dropped
            // entries whose type does not parse.
            var moduleType = moduleInfo.moduleType.ParseToEnum<TypeOfMissionModule>();
            EncounterPart module = null;
            switch (moduleType)
            {
                case TypeOfMissionModule.battle:
                    var newModule = moduleGO.AddComponent<BattlePart>();
                    if (_data.missionType == TypeOfMission.dungeon.ToString())
                    {
                        // Dungeon battles first try DungeonsManager's version for the player's
                        // current level and fall back to the mission manager's battle.
                        var battle = DungeonsManager.Instance.GetBattle(moduleInfo.moduleId, PlayerManager.Instance.CurrentLevel) ?? manager.GetBattle(moduleInfo.moduleId);
                        newModule.sData = battle;
                    }
                    else
                    {
                        newModule.sData = manager.GetBattle(moduleInfo.moduleId);
                    }


                    module = newModule;
                    break;
                case TypeOfMissionModule.enemyIn:
                    module = moduleGO.AddComponent<EnemyMovePart>();
                    break;
                case TypeOfMissionModule.dialog:
                    // Story parts are skipped when replaying a completed mission.
                    if (_isCompleted) return;
                    var dialogModule = moduleGO.AddComponent<DialogPart>();
                    dialogModule.sData = manager.GetDialog(moduleInfo.moduleId);
                    module = dialogModule;
                    break;
                case TypeOfMissionModule.narration:
                    if (_isCompleted) return;
                    var narrationModule = moduleGO.AddComponent<NarrationPart>();
                    narrationModule.sData = manager.GetNarration(moduleInfo.moduleId);
                    module = narrationModule;
                    break;
                case TypeOfMissionModule.playerIn:
                    var teleportIn = moduleGO.AddComponent<PlayerMovePart>();
                    teleportIn.TeleportType = TeleportPart.TypeOfTeleport.In;
                    module = teleportIn;
                    break;
                case TypeOfMissionModule.playerInSpecial:
                    var teleportInSpecial = moduleGO.AddComponent<TeleportPartSpecial>();
                    teleportInSpecial.sData = manager.GetPlayerInSpecial(moduleInfo.moduleId);
                    module = teleportInSpecial;
                    break;
                case TypeOfMissionModule.playerOut:
                    var teleportOut = moduleGO.AddComponent<PlayerMovePart>();
                    teleportOut.TeleportType = TeleportPart.TypeOfTeleport.Out;
                    module = teleportOut;
                    break;

                case TypeOfMissionModule.restZone:
                    module = moduleGO.AddComponent<RestZonePart>();
                    break;
                case TypeOfMissionModule.transformation:
                    var transformationPart = moduleGO.AddComponent<TransformationPart>();
                    transformationPart.sData = manager.GetTransformation(moduleInfo.moduleId);
                    module = transformationPart;
                    break;
                case TypeOfMissionModule.changeLocation:
                    var changeLocationModule = moduleGO.AddComponent<ChangeLocationModule>();
                    module = changeLocationModule;
                    break;
                case TypeOfMissionModule.phoneBooth:
                    module = moduleGO.AddComponent<PhoneBoothModule>();
                    break;

                case TypeOfMissionModule.none:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // none builds no part, and nothing is registered for it.
            if (module == null) return;
            module.ModuleInfo = moduleInfo;
            _modules.Add(module);
            module.Parent = this;
            module.StateChanged += OnModuleStateChanged;
        }

        public sMission GetSData()
        {
            return _data;
        }
        #endregion

        #region Battle

        /// <summary>
        /// Slot id and level of one slotted active equipment item. Used only to pick generic gear
        /// for teammates.
        /// </summary>
        private struct EquipData
        {
            public int EquipLevel;
            public string SlotType;
        }

        #region Enemy
        public TypeOfMission MissionType
        {
            get { return _missionType; }
        }

        /// <summary>
        /// Does nothing when there are no enemies. Otherwise it clears the enemy field, destroys
        /// every enemy GameObject and empties both enemy lists.
        /// </summary>
        private void DestroyOld()
        {
            if (EnemyCommand.Count == 0)
                return;
            _enemies.Clear();
            EnemyField.ClearField();
            foreach (var enemyCommand in EnemyCommand)
            {
                Destroy(enemyCommand.gameObject);
            }
            EnemyCommand.Clear();
        }



        /// <summary>
        /// Leaving a battle part swaps in the enemies of the next battle after the new current
        /// part. For [enemyIn, battle A, enemyIn, battle B], when the enemyIn after A becomes
        /// current, A's enemies are destroyed and B's are placed. ModuleChanged is raised before
        /// the swap.
        /// </summary>
        public EncounterPart CurrentModule
        {
            get { return _currentModule; }
            private set
            {
                if (_currentModule == value)
                {
                    return;
                }

                PreviousModule = _currentModule;
                _currentModule = value;

                OnCurrentModuleChanged(_currentModule);
                if (PreviousModule is BattlePart)
                {
                    DestroyOld();
                    InitEnemies();
                }

            }
        }

        public MissionLocation CurrentZone
        {
            get { return _currentZone; }
            // Re-assigning the same zone does nothing. A new non-null zone is activated.
            private set
            {
                if (_currentZone == value)
                {
                    return;
                }
                _currentZone = value;
                if (_currentZone != null)
                {
                    _currentZone.SetActive(true);
                }
            }
        }

        public event System.Action<Mission, EncounterPart> ModuleChanged;

        private void OnCurrentModuleChanged(EncounterPart module)
        {
            var handler = ModuleChanged;
            if (handler != null) handler(this, module);
        }

        /// <summary>
        /// Stops if the mission was stopped, is not in progress, or the current part has not
        /// finished. It then walks forward from the part after the current one, calling Init on
        /// each. The first part that reports IsInited becomes current and is started. Passing the
        /// end, or finding no part that inits, finishes the mission.
        /// </summary>
        private void ActivateNextModule()
        {
            if (_isStopped) return;
            if (State != TypeOfPartState.inProgress) return;
            if (CurrentModule != null && CurrentModule.State != TypeOfPartState.finished) return;

            var index = 0;
            if (CurrentModule != null)
            {
                index = _modules.IndexOf(CurrentModule);
                index++;
            }

            if (index == _modules.Count)
            {
                State = TypeOfPartState.finished;
            }
            else
            {
                var noModuleStarted = true;
                for (var i = index; i < _modules.Count; i++)
                {
                    var module = _modules[i];
                    module.Init();

                    // A part that fails Init is passed over and not revisited.
                    if (!module.IsInited) continue;

                    // Set before StartPart, so ModuleChanged listeners and the enemy swap see the
                    // new part before it starts.
                    CurrentModule = module;
                    module.StartPart();
                    noModuleStarted = false;
                    break;
                }
                if (noModuleStarted)
                {
                    // Removes any enemies still on the field before finishing.
                    DestroyOld();
                    State = TypeOfPartState.finished;
                }
            }
        }

        public void CheatLoseMission()
        {
            // Blocks ActivateNextModule from starting anything later.
            _isStopped = true;
            State = TypeOfPartState.lost;
        }

        /// <summary>
        /// Returns the first part of type T after sender, or null. If sender is not in the list,
        /// IndexOf gives -1 and the search starts at the first part.
        /// </summary>
        public T GetModuleAfter<T>(EncounterPart sender) where T : EncounterPart
        {
            var currentModuleIndex = _modules.IndexOf(sender);
            for (var i = currentModuleIndex + 1; i < _modules.Count; i++)
            {
                var part = _modules[i] as T;
                if (part != null) return part;
            }
            return null;
        }

        /// <summary>
        /// Builds the enemy team for the first battle after the current part and does nothing if
        /// there is none. Each enemy's stats are rescaled from the mission targets, its dodge
        /// chance is multiplied by enemyDodgeCoef, and its Killed event is subscribed.
        /// </summary>
        private void InitEnemies()
        {
            var foundBattlePart = GetModuleAfter<BattlePart>(CurrentModule);

            if (foundBattlePart == null)
                return;

            var sBattl = foundBattlePart.sData;

            EnemyCommand = new List<BattleCharacter>();

            for (var pos = 0; pos < sBattl.enemiesPositions.Count; pos++)
            {
                // No more than four enemies are placed, whatever the battle lists.
                if (EnemyCommand.Count == 4)
                    break;

                var enemyPosition = sBattl.enemiesPositions[pos];

                // An empty entry is skipped, but pos still advances, so the cell stays empty.
                if (string.IsNullOrEmpty(enemyPosition.enemyId))
                    continue;
                

                var sEnemyCharacter = CharacterManager.Instance.GetCharacterByDataId(enemyPosition.enemyId);

                SetEnemyHpDmg(sEnemyCharacter);
                sEnemyCharacter.defense.dodgeChance *= _data.enemyDodgeCoef;
                BattleCharacter newEnemy = GetCharacterInstance(sEnemyCharacter.dataId);
                newEnemy.name += sBattl.moduleId;
                newEnemy.Init(sEnemyCharacter, new List<sMagicEffect>(), null);
                newEnemy.Killed += OnCharacterKilled;
                EnemyCommand.Add(newEnemy);
                // The cell is the entry's index in enemiesPositions, not its rank among placed
                // enemies.
                _enemies.Add(new CharacterPosition(newEnemy, pos));
            }

            EnemyField.PlaceCommand(_enemies);
        }

        /// <summary>
        /// Health is Hp × healthCoef, rounded up and then moved to the nearest multiple of 5:
        /// remainders 3 and 4 go up, and 0 to 2 go down. With Hp 90 and coef 1.2 that is 108, which
        /// becomes 110, while 107 becomes 105. Damage spreads around Dmg × coef by ± deviation: Dmg
        /// 20, coef 0.5 and deviation 0.2 give 8 to 12.
        /// </summary>
        private void SetEnemyHpDmg(sEnemyCharacter enemyData)
        {

            var missionHP = Hp;
            var missionDmg = Dmg;

            int enemyHP = Mathf.CeilToInt(missionHP * enemyData.healthCoef.coef);
            int hpLastNumber = enemyHP % 5;
            if (hpLastNumber > 2)
            {
                enemyHP += (5 - hpLastNumber);
            }
            else if (hpLastNumber <= 2)
            {
                enemyHP -= hpLastNumber;
            }


            enemyData.health.healthMax = enemyHP;

            float averageDmg = missionDmg * enemyData.dmgCoef.coef;
            float deviationDmg = averageDmg * enemyData.dmgCoef.deviation;

            int minDmg = Mathf.CeilToInt(averageDmg - deviationDmg);
            int maxDmg = Mathf.CeilToInt(averageDmg + deviationDmg);

            // Both ends are kept at 1 or more.
            enemyData.damage.minDmg = Mathf.Clamp(minDmg, 1, int.MaxValue);
            enemyData.damage.maxDmg = Mathf.Clamp(maxDmg, 1, int.MaxValue);
        }



        public event TypedEventHandler<Mission, EncounterPart> ModuleStateChanged;

        private void OnModuleStateChanged(EncounterPart module)
        {
            var handler = ModuleStateChanged;
            if (handler != null) handler(this, module);
        }

        /// <summary>
        /// Unsubscribes first, so a second Killed from the same character is ignored. Characters
        /// that are not in the current EnemyCommand give no reward. Rewards are added before
        /// EnemyKilled fires, so listeners see the updated ProgressReward.
        /// </summary>
        private void OnCharacterKilled(BattleCharacter character)
        {
            character.Killed -= OnCharacterKilled;
            if (!EnemyCommand.Contains(character)) return;


            OnKillRewards(character);

            if (EnemyKilled != null)
                EnemyKilled(character);
        }

        public event System.Action<BattleCharacter> EnemyKilled;

        public sTotalReward ProgressReward
        {
            // Created on first access and kept for the rest of the mission.
            get { return _progressReward ?? (_progressReward = new sTotalReward()); }
        }

        /// <summary>
        /// Experience and soft currency are always added, even when zero. Each loot entry is rolled
        /// on its own against Random.value in 0–1, so a chance of 1 always drops and 0.25 drops
        /// about one time in four.
        /// </summary>
        private void OnKillRewards(BattleCharacter character)
        {
            var onKill = character.GetOnKill();

            int exp = onKill.expirience;
            int soft = onKill.money;

            ProgressReward.AddItem(TypeOfReward.exp.ToString(), null, exp);
            ProgressReward.AddItem(TypeOfReward.soft.ToString(), null, soft);

            foreach (var loot in onKill.lootTable)
            {
                if (UnityEngine.Random.value <= loot.chance)
                {
                    ProgressReward.AddItem(TypeOfReward.equipment.ToString(), loot.item, loot.quantity);
                }
            }
        }

        #endregion

        #endregion

        #region DataAnal

        /// <summary>
        /// Normalizes the module list in place so teleports pair up. isPartyIn means the party is
        /// on the field, and each battle is preceded by a playerIn if the party is absent and by an
        /// enemyIn unless one is already pending. Extra playerIn and enemyIn entries are removed,
        /// an unmatched playerOut is removed, a rest zone or a zone change forces a playerOut (a
        /// zone change also forces a playerIn afterwards), and a playerOut is added at the end if
        /// the party is still in. A changeLocation to the zone already active is dropped.
        /// </summary>
        private static void AnalyzeMission(sMission data)
        {
            // isEnemyInPending is set while an enemyIn waits for its battle. isPartyIn is set
            // while the party is on the field.
            var isEnemyInPending = false;
            var isPartyIn = false;
            // count is kept equal to the list length as entries are inserted and removed.
            var count = data.modules.Count;

            string zoneId = string.Format("{0}_{1}", data.location, data.locationIndex);
            for (var i = 0; i < count; i++)
            {
                var moduleInfo = data.modules[i];

                TypeOfMissionModule type;
                bool result = StringExt.TryParseToEnum(moduleInfo.moduleType, out type, true);
                if (!result)
                {
                    // Unparseable entries are removed. Stepping i back makes the loop examine the
                    // entry that slid into this index.
                    data.modules.RemoveAt(i);
                    --i;
                    --count;
                    continue;
                }

                switch (type)
                {
                    case TypeOfMissionModule.battle:
                        if (!isPartyIn)
                        {

                            isPartyIn = true;

                            var module = new sModuleInfo
                            {
                                moduleType = TypeOfMissionModule.playerIn.ToString()
                            };
                            // Inserting at i puts the new entry before the battle, and ++i moves i
                            // back onto the battle. A lone [battle] becomes [playerIn, enemyIn,
                            // battle], and the final step adds a playerOut.
                            data.modules.Insert(i, module);
                            ++i;
                            ++count;
                        }
                        if (!isEnemyInPending)
                        {
                            var module = new sModuleInfo
                            {
                                moduleType = TypeOfMissionModule.enemyIn.ToString()
                            };
                            data.modules.Insert(i, module);
                            ++i;
                            ++count;
                        }
                        isEnemyInPending = false;
                        break;
                    case TypeOfMissionModule.enemyIn:
                        if (isEnemyInPending)
                        {
                            data.modules.RemoveAt(i);
                            --i;
                            --count;
                        }
                        else
                        {
                            isEnemyInPending = true;
                        }
                        break;
                    case TypeOfMissionModule.dialog:
                        break;
                    case TypeOfMissionModule.narration:
                        break;
                    case TypeOfMissionModule.playerIn:
                        if (isPartyIn)
                        {
                            data.modules.RemoveAt(i);
                            --i;
                            --count;
                        }
                        else
                        {
                            isPartyIn = true;
                        }
                        break;
                    // Counted like a playerIn: it is dropped when the party is already in.
                    case TypeOfMissionModule.playerInSpecial:
                        if (isPartyIn)
                        {
                            data.modules.RemoveAt(i);
                            --i;
                            --count;
                        }
                        else { isPartyIn = true; }
                        break;
                    case TypeOfMissionModule.playerOut:
                        if (!isPartyIn)
                        {
                            data.modules.RemoveAt(i);
                            --i;
                            --count;
                        }
                        else { isPartyIn = false; }
                        break;
                    case TypeOfMissionModule.restZone:
                        if (isPartyIn)
                        {
                            // The party leaves before a rest zone, so a battle after it gets a
                            // fresh playerIn.
                            isPartyIn = false;
                            var module = new sModuleInfo
                            {
                                moduleType = TypeOfMissionModule.playerOut.ToString()
                            };
                            data.modules.Insert(i, module);
                            ++i;
                            ++count;
                        }
                        break;
                    case TypeOfMissionModule.transformation:
                        break;

                    case TypeOfMissionModule.changeLocation:

                        // zoneId starts as the mission's zone and follows each kept
                        // changeLocation.
                        if (moduleInfo.moduleId == zoneId)
                        {
                            data.modules.RemoveAt(i);
                            --i;
                            --count;
                        }
                        else
                        {
                            zoneId = moduleInfo.moduleId;
                            if (isPartyIn)
                            {
                                var module = new sModuleInfo
                                {
                                    moduleType = TypeOfMissionModule.playerOut.ToString()
                                };
                                data.modules.Insert(i, module);
                                ++i;
                                ++count;
                                var playerInModule = new sModuleInfo
                                {
                                    moduleType = TypeOfMissionModule.playerIn.ToString()
                                };
                                // playerOut goes before the changeLocation and playerIn after it.
                                // i ends on the inserted playerIn, so the loop continues past it
                                // and isPartyIn stays set. Example: [playerIn, changeLocation X]
                                // becomes [playerIn, playerOut, changeLocation X, playerIn], plus
                                // a final playerOut.
                                data.modules.Insert(i + 1, playerInModule);
                                ++i;
                                ++count;
                            }
                        }
                        break;
                    case TypeOfMissionModule.phoneBooth:
                        break;

                    case TypeOfMissionModule.none:
                        break;
                    default:
                        // A type that parses but is not listed above throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
            // If the party is still on the field, a playerOut is appended so the mission ends with
            // it leaving.
            if (!isPartyIn)
            {
                return;
            }

            var lastModule = new sModuleInfo
            {
                moduleType = TypeOfMissionModule.playerOut.ToString()
            };
            data.modules.Add(lastModule);
        }

        #endregion

        protected override void OnDestroy()
        {
            // Removes the handler added in Awake.
            GameManager.Instance.SabreAspectRatio -= OnSabreAspectRatio;
        }
    }
}
