/*
 * Drives the tutorial. For the hard tutorial, the config passed to Init lists phases, each with a
 * scene and ordered steps. SetTutorialProgress picks the phase to resume, makes its first step
 * current and subscribes to scene events. Inside missionScene, every combat, mission and screen
 * event reruns CheckConditions, which activates the current step once all its conditions hold.
 * FinishStep advances to the next step or, after the last one, to the next phase, saving progress
 * and loading that phase's scene. Soft steps are separate: ActivateSoftStep checks game-state
 * thresholds and FinishSoftStep records them. Backend sending is paused while a hard phase runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BAT.Backend;
using BAT.Challenges;
using BAT.Crypto;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace BAT.Tutorial
{
	public class TutorialManager : Singleton<TutorialManager>, IConfigManager
	{
		// ключ, по которому хранится признак игнорирования туториала
		private const string IGNORE_TUTORIAL_KEY = "IsIgnoreTutorial";
		/// <summary>
		/// Persisted through DataStorage with a default of false. Nothing in this class reads it.
		/// </summary>
		public static bool IsIgnoreTutorial
		{
			get { return DataStorage.GetBool(IGNORE_TUTORIAL_KEY, false); }
			set { DataStorage.SetBool(IGNORE_TUTORIAL_KEY, value);  }
		}

		/// <summary>
		/// Список шагов с ручным просмотром
		/// </summary>
		public List<TutoriaHardStep> HardSteps = new List<TutoriaHardStep>();

		/// <summary>
		/// Backend user data key under which UpdateTutorialData stores the progress JSON.
		/// </summary>
		public const string TUTORIAL_PROGRESS = "tutorialProgess";

		/// <summary>
		/// Прогресс прохождения туториала
		/// </summary>
		private sTutorialProgress _progress = new sTutorialProgress();

		public sTutorialProgress Progress
		{
			get { return _progress; }
		}

		#region Конфиг

		/// <summary>
		/// Данные конфига.
		/// </summary>
		private sTutorialManager _sData;

		/// <summary>
		/// StepChanged receives the new current step, which may be null. StepStateChanged passes on
		/// the current step whenever its state changes.
		/// </summary>
		public event Action<TutoriaHardStep> StepChanged;
		public event Action<TutoriaHardStep> StepStateChanged; 

		/// <summary>
		/// Null until SetTutorialProgress or NewPhase chooses a phase. SetPlayerId returns early
		/// while it is null, and LoadFirstScene needs it to be set.
		/// </summary>
		public sTutorialPhase CurrentPhase { get; set; }

		public sDailyQuest GetTutorialQuest()
		{
			return _sData.tutorialQuest;
		}

		private TutoriaHardStep currentStep;

		public TutoriaHardStep CurrentStep
		{
			get { return currentStep; }
			// Moves the StateChanged subscription from the old step to the new one, so only the
			// current step's changes are forwarded. Assigning the same step raises nothing.
			private set
			{
				if (currentStep == value) return;

				if (currentStep != null)
				{
					currentStep.StateChanged -= OnStepStateChanged;
				}

				currentStep = value;

				if (currentStep != null)
				{
					currentStep.StateChanged += OnStepStateChanged;
				}

				if (StepChanged != null) StepChanged(currentStep);
			}
		}

		public int GetStepNumber(string hardStepId)
		{
			// Linear search by step id. A missing id logs an error and returns -1.
			var sNumber = _sData.stepNumbers.FirstOrDefault(x => x.stepId == hardStepId);

			if (sNumber == null)
			{
				Debug.LogErrorFormat("{0}. No step number for stepId = \"{1}\"", ConfigName, hardStepId);
				return -1;
			}

			return sNumber.number;
		}

		private void OnStepStateChanged(TypeOfTutStepState state)
		{
			if (StepStateChanged != null) StepStateChanged(currentStep);
		}

		public object SaveToConfig()
		{
			// Returns the object received by Init, including any player substitutions SetPlayerId
			// has made.
			return _sData;
		}

		public string ConfigName
		{
			get { return "tutorial"; }
		}

		public void Init(object data)
		{
			// The as cast yields null for data that is not an sTutorialManager.
			_sData = data as sTutorialManager;
		}

		public Type DataType
		{
			get { return typeof(sTutorialManager); }
		}
		#endregion

		#region Подписка на евенты

		private bool _isSubscribed;

		private void SubscribeEvents()
		{
			// Guard so that repeated calls, such as one from each SetTutorialProgress, add the
			// handlers only once.
			if (_isSubscribed) return;

			_isSubscribed = true;
			GameManager.Instance.SceneLoadedEH += OnSceneLoaded;
			GameManager.Instance.StartSceneLoadingEH += OnSceneLoading;
			// If no character has been chosen yet, the player placeholder is resolved later in
			// OnPlayerCharacterChanged; otherwise it is resolved right away.
			if (!_progress.isCharacterSelected)
			{
				PlayerManager.Instance.CharacterChanged += OnPlayerCharacterChanged;
			}
			else
			{
				SetPlayerId();
			}
		}

		private void OnPlayerCharacterChanged(string characterId)
		{
			// One-shot handler: it unsubscribes itself and records the selection in progress, so a
			// later SubscribeEvents resolves ids at once.
			PlayerManager.Instance.CharacterChanged -= OnPlayerCharacterChanged;
			_progress.isCharacterSelected = true;
			SetPlayerId();
		}

		/// <summary>
		/// Replaces the placeholder player in step conditions and combat turns with the main
		/// character's dataId, editing the config in place. The combat loop runs once per step of a
		/// phase, but no placeholder is left after the first pass, so repeats change nothing. It
		/// returns early when there is no main character or no phase has been chosen.
		/// </summary>
		private void SetPlayerId()
		{
			if(PlayerManager.Instance.MainCharacter == null) return;
			if (CurrentPhase == null) return;
			var playerId = PlayerManager.Instance.MainCharacter.dataId;

			foreach (var sTutorialPhase in _sData.phases)
			{
				foreach (var sTutorialStep in sTutorialPhase.steps)
				{
					foreach (var cond in sTutorialStep.conditions)
					{
						if (cond.value == "player")
						{
							cond.value = playerId;
						}
					}

					foreach (var combatTurn in sTutorialPhase.combatSequence)
					{
						if (combatTurn.characterId == "player") 
							combatTurn.characterId = playerId;

						if (combatTurn.target == "player") 
							combatTurn.target = playerId;
					}
				}
			}
		}

		/// <summary>
		/// Set while the mission scene handlers are attached, so OnSceneLoading detaches them only
		/// once.
		/// </summary>
		private bool isMissionSubscribed;

		/// <summary>
		/// Runs when any scene starts loading and detaches the mission handlers before the next
		/// scene is loaded.
		/// </summary>
		private void OnSceneLoading(string sceneName)
		{
			if (isMissionSubscribed)
			{
				isMissionSubscribed = false;
				CombatManager.Instance.TurnChanged -= OnTurnChanged;
				CombatManager.Instance.CurrentChanged -= OnCurrentBattleCharacterChanged;
				CombatManager.Instance.StateChanged -= OnCombatManagerStateChanged;
				Mission.Instance.ModuleChanged -= OnMissionModuleChanged;
				Mission.Instance.ModuleStateChanged -= OnMissionModuleStateChanged;
				GuiMissionManager.Instance.CurrentScreenChangedEH -= OnCurrentScreenChanged;
			}
		}

		private void OnSceneLoaded(string sceneName)
		{
			// Only missionScene attaches these handlers. In other scenes, conditions are checked
			// only by calls from SetTutorialProgress, FinishStep and NewPhase.
			if (sceneName == "missionScene")
			{
				isMissionSubscribed = true;
				CombatManager.Instance.TurnChanged += OnTurnChanged;
				CombatManager.Instance.CurrentChanged += OnCurrentBattleCharacterChanged;
				CombatManager.Instance.StateChanged += OnCombatManagerStateChanged;
				Mission.Instance.ModuleChanged += OnMissionModuleChanged;
				Mission.Instance.ModuleStateChanged += OnMissionModuleStateChanged;
				GuiMissionManager.Instance.CurrentScreenChangedEH += OnCurrentScreenChanged;
			}
		}

		private void OnCurrentScreenChanged(IGuiScreen guiScreen)
		{
			CheckConditions();
		}

		private void OnMissionModuleStateChanged(Mission sender, EncounterPart module)
		{
			// Only a module reaching the finished state triggers a check; other state changes are
			// ignored.
			if (module.State == TypeOfPartState.finished)
			{
				CheckConditions();
			}
		}

		private void OnMissionModuleChanged(Mission mission, EncounterPart module)
		{
			CheckConditions();
		}

		private void OnCombatManagerStateChanged(BattleCharacter character, TypeOfActionState state)
		{
			CheckConditions();
		}

		private void OnCurrentBattleCharacterChanged(BattleCharacter sender)
		{
			CheckConditions();
		}

		private void OnTurnChanged(int turn)
		{
			CheckConditions();
		}

		/// <summary>
		/// Clears the flag and releases the handlers added in SubscribeEvents, so a later
		/// SubscribeEvents adds them once.
		/// </summary>
		public void UnsubscribeEvents()
		{
			_isSubscribed = false;
			GameManager.Instance.SceneLoadedEH -= OnSceneLoaded;
			GameManager.Instance.StartSceneLoadingEH -= OnSceneLoading;
			PlayerManager.Instance.CharacterChanged -= OnPlayerCharacterChanged;
		}
		#endregion

		#region Проверка условия

		public bool IsHardFinished { get { return _progress.isHardFinished; } }

		public bool IsSoftFinished { get { return _progress.isSoftFinished; } }

		/// <summary>
		/// Setting this saves the whole progress to the backend straight away.
		/// </summary>
		public bool IsTutorialQuestCompleted
		{
			get { return _progress.isTutorialQuestCompleted; }
			set { _progress.isTutorialQuestCompleted = value; UpdateTutorialData(); }
		}

		public bool IsStepFinished(TypeOfSoftTutStep stepId)
		{
			// Soft steps are stored by enum name, so renaming a TypeOfSoftTutStep member makes its
			// saved entry unrecognised.
			return _progress.finishedSoftSteps.Contains(stepId.ToString());
		}

		public bool ActivateSoftStep(TypeOfSoftTutStep stepId)
		{
			// Tells whether a soft step should be offered now. It is false while the hard tutorial
			// is unfinished, once all soft steps are done, or if this step is already finished.
			// Unknown enum values throw.
			if (IsHardFinished == false) return false;
			if (IsSoftFinished) return false;
			if (IsStepFinished(stepId)) return false;

			switch (stepId)
			{
				case TypeOfSoftTutStep.EquipmentsScreen:
					// True if any piece of equipment can be upgraded now: it has a next level,
					// enough cards and enough soft currency. For example, 12 cards of 10 needed
					// but 400 currency of 500 needed fails, and the next item is tried.
					foreach (var equipment in PlayerManager.Instance.EquipmentInventory.Equipments)
					{
						var softCurrency = PlayerManager.Instance.SoftCurrency;
						var nextLevelUpgrade = equipment.GetNextLevelUpgrade();
						if (nextLevelUpgrade == null) continue;
						if (nextLevelUpgrade.cardsRequired > equipment.Slot.amount) continue;
						if (nextLevelUpgrade.moneyRequired > softCurrency) continue;
						return true;
					}
					break;
				case TypeOfSoftTutStep.ConsumableShop:
					// Thresholds: the consumable shop after 6 completed missions, using
					// consumables after 7 with at least one consumable slot, and a booster at 1000
					// soft currency.
					if (PlayerManager.Instance.CompletedMissions.Count >= 6) return true;
					break;
				case TypeOfSoftTutStep.UseConsumable:
					if (PlayerManager.Instance.CompletedMissions.Count >= 7 && PlayerManager.Instance.ConsInventory.slots.Count > 0) return true;
					break;
				case TypeOfSoftTutStep.BuyBooster:
					if (PlayerManager.Instance.SoftCurrency >= 1000) return true;
					break;
				case TypeOfSoftTutStep.FourthCommandSlot:
					sMission sMission = MissionManager.Instance.SelectedMission;
					if (sMission == null) return false;
					sPartyComposion party = sMission.party;
					// Index 3 is the fourth party slot counted from zero, and it must be both
					// unlocked and empty.
					if (party.IsLocked(3) == false && party.IsFree(3)) return true;
					break;
				default:
					throw new ArgumentOutOfRangeException("stepId", stepId, null);
			}

			return false;
		}

		public void FinishSoftStep(TypeOfSoftTutStep stepId)
		{
			// Repeated finishes are ignored, so the list holds each name once.
			if (IsStepFinished(stepId)) return;

			_progress.finishedSoftSteps.Add(stepId.ToString());

			// The soft tutorial counts as finished only when every enum name is in the list. For
			// example, with five members and four recorded it stays false.
			var names = Enum.GetNames(typeof (TypeOfSoftTutStep));
		    var isSoftFinished = true;
			foreach (var name in names)
			{
				if (_progress.finishedSoftSteps.Contains(name) == false)
				{
					isSoftFinished = false;
					break;
				}
			}

			_progress.isSoftFinished = isSoftFinished;

			// Analytics receives the step name with false, whereas the hard tutorial screens pass
			// true.
			AnalyticsWrapper.TutorialEvent(stepId.ToString(), false);

			UpdateTutorialData();
		}

		/// <summary>
		/// Задать прогресс туториала
		/// </summary>
		/// <param name="tutProgress"></param>
		public void SetTutorialProgress(sTutorialProgress tutProgress)
		{
			// The passed object becomes the live progress. When both the hard and soft parts are
			// finished, nothing else happens: no phase is chosen and no handlers are subscribed.
			_progress = tutProgress;
			if (_progress.isHardFinished && _progress.isSoftFinished) return;

			if (IsHardFinished == false && _sData != null && _sData.phases != null && _sData.phases.Count != 0)
			{
				// lastFinishedStep holds the partType of the last completed phase. With phases [A,
				// B, C], B resumes at C, while C gives index 3, equal to Count, so the hard
				// tutorial is marked finished. An unknown or empty value starts at the first
				// phase.
				if (!string.IsNullOrEmpty(tutProgress.lastFinishedStep))
				{
					var tutorialPhase = _sData.phases.FirstOrDefault(x=> x.partType == tutProgress.lastFinishedStep);
					if (tutorialPhase != null)
					{
						var idx = _sData.phases.IndexOf(tutorialPhase);
                        idx++;
						if (_sData.phases.Count == idx)
						{
							_progress.isHardFinished = true;
						}
						else
						{
							CurrentPhase = _sData.phases[idx];
						}
					}
					else
					{
						CurrentPhase = _sData.phases.First();
					}
				}
				else
				{
					CurrentPhase = _sData.phases.First();
				}

				if (CurrentPhase != null)
				{
					var sTutorialStep= CurrentPhase.steps.FirstOrDefault();
					CurrentStep = new TutoriaHardStep(sTutorialStep);
				}
			}

			// hardSteps is created empty, so tutEmpty is always true. Any call that gets here with
			// the hard tutorial finished, including one just marked by the index check, ends in
			// TutorialComplete, so the lines after it run only while the hard tutorial is
			// unfinished.
			List<sTutorialStep> hardSteps = new List<sTutorialStep>();
			var tutEmpty = hardSteps.Count == 0;

			if (tutEmpty && IsHardFinished)
			{
				TutorialComplete();
				return;
			}

			if(IsHardFinished == false)
			{
				// Backend sending stays paused during hard phases. NewPhase lifts the pause to
				// save progress and then sets it again.
				BackendManager.Instance.IsPauseSending = true;
			}

			SubscribeEvents();
			// Checks right away in case the new step's conditions already hold.
			CheckConditions();
		}

		public sTutorialStep GetStepById(string stepId)
		{
			// Hard steps are searched before soft steps, and the first matching dataId wins. Null
			// means no step matches.
			foreach (var sTutorialPhase in _sData.phases)
			{
				foreach (var sTutorialStep in sTutorialPhase.steps)
				{
					if (sTutorialStep.dataId == stepId) return sTutorialStep;
				}
			}

			foreach (var sTutorialStep in _sData.softSteps)
			{
				if (sTutorialStep.dataId == stepId) return sTutorialStep;
			}

			return null;
		}

        /// <summary>
        /// Завершение туториала.
        /// </summary>
        private void TutorialComplete()
        {
            // Marks the hard tutorial done, resumes backend sending, saves, and drops the scene
            // and character handlers.
            _progress.isHardFinished = true;
            BackendManager.Instance.IsPauseSending = false;
            UpdateTutorialData();
            UnsubscribeEvents();
        }

		/// <summary>
		/// Сбрасывает прогресс туториала. И сбрасывает данные локально и на сервере.
		/// </summary>
		[ContextMenu("ResetTutorial")]
		public void ResetTutorial()
		{
			// SetTutorialProgress restarts from the first phase and pauses sending. The next line
			// lifts that pause again, and the blank progress is then saved.
			SetTutorialProgress(new sTutorialProgress());
			BackendManager.Instance.IsPauseSending = false;
			UpdateTutorialData();
		}

		/// <summary>
		/// Помечаем, что шаг просмотрен и переходим к следующему
		/// </summary>
		/// <param name="stepId"></param>
		public void FinishStep(string stepId)
		{
			// A call for any step other than the current one is ignored, so late or repeated
			// finishes do nothing.
			if (CurrentStep == null || CurrentStep.StepData.dataId != stepId) return;

			CurrentStep.State = TypeOfTutStepState.finished;
			var steps = CurrentPhase.steps;
			int currIdx = steps.IndexOf(CurrentStep.StepData);
			currIdx++;
			// With steps [s1, s2], finishing s2 gives index 2, equal to Count, so the next phase
			// starts.
			if (currIdx == steps.Count)
			{
				NewPhase();
			}
			else
			{
				CurrentStep = new TutoriaHardStep(steps[currIdx]);
				CheckConditions();
			}
		}

		/// <summary>
		/// Переход к следующему этапу туториала
		/// </summary>
		private void NewPhase()
		{
			int idx = _sData.phases.IndexOf(CurrentPhase);
			idx++;

			// Sending is resumed before the save, so the progress update is issued with sending
			// unpaused. It is paused again once the next phase is set up.
			BackendManager.Instance.IsPauseSending = false;
			if (idx == _sData.phases.Count)
			{
				// On the last phase only the flag is saved. The handlers stay attached, and
				// because the current step is finished, CheckConditions does nothing.
				_progress.isHardFinished = true;
				UpdateTutorialData();
			}
			else
			{
				// Recording the finished phase's partType lets SetTutorialProgress resume at the
				// phase after it.
				_progress.lastFinishedStep = CurrentPhase.partType;
				UpdateTutorialData();
				CurrentPhase = _sData.phases[idx];
				GameManager.Instance.LoadScene(CurrentPhase.sceneName);

				var sTutorialStep = CurrentPhase.steps.FirstOrDefault();

				if (sTutorialStep != null)
				{
					CurrentStep = new TutoriaHardStep(sTutorialStep);
					CheckConditions();
				}

				// A phase with connectedDataId also selects that mission, as LoadFirstScene does.
				if (!string.IsNullOrEmpty(CurrentPhase.connectedDataId))
				{
					var missionById = MissionManager.Instance.GetMissionById(CurrentPhase.connectedDataId);
					MissionManager.Instance.SelectedMission = missionById;
				}

				BackendManager.Instance.IsPauseSending = true;
			}
		}

		private void UpdateTutorialData()
		{
			// Sends the whole progress object as JSON under TUTORIAL_PROGRESS.
			BackendManager.Instance.UpdateUserData(TUTORIAL_PROGRESS, _progress.ToJson(), true);
		}

		private void CheckConditions()
		{
			if (CurrentStep == null) return;
			// Only an inactive current step can be activated; active or finished steps are left
			// alone.
			if (CurrentStep.State != TypeOfTutStepState.inactive) return;
			var checkCondition = true;
			foreach (var condition in CurrentStep.StepData.conditions)
			{
				// Conditions are combined with AND, and the loop stops at the first false one. A
				// step with no conditions becomes active at once.
				checkCondition &= CheckCondition(condition);

				if (!checkCondition)
				{
					break;
				}
			}

			if (checkCondition)
			{
				CurrentStep.State = TypeOfTutStepState.active;
			}
		}

		private bool CheckCondition(sTutCondition condition)
		{
			TypeOfTutCondition condType;
			// A condition name that does not parse into TypeOfTutCondition counts as met.
			if (StringExt.TryParseToEnum(condition.condition, out condType, true) == false) return true;
			switch (condType)
			{
				case TypeOfTutCondition.scene:
					return GameManager.IsCurrentScene(condition.value);
				case TypeOfTutCondition.combatTurn:
					if (GameManager.Instance.Mission == null) return false;
					if (GameManager.Instance.Mission.CurrentModule == null) return false;
					var battlePart = GameManager.Instance.Mission.CurrentModule as BattlePart;
					if (battlePart == null) return false;
					if (CombatManager.Instance.State != TypeOfActionState.Thinking) return false;
					// Needs a battle module in the Thinking state; turn 3 matches the value "3".
					return CombatManager.Instance.Turn.ToString() == condition.value;
				case TypeOfTutCondition.missionModuleId:
					if (GameManager.Instance.Mission == null) return false;
					var moduleForId = GameManager.Instance.Mission.CurrentModule;
					if (moduleForId == null) return false;
                    return moduleForId.ModuleInfo.moduleId == condition.value;
				case TypeOfTutCondition.missionModuleType:
					if (GameManager.Instance.Mission == null) return false;
					var moduleForType = GameManager.Instance.Mission.CurrentModule;
					if (moduleForType == null) return false;
					return moduleForType.ModuleInfo.moduleType == condition.value;
				case TypeOfTutCondition.activeCharacter:
					if (GameManager.Instance.Mission == null) return false;
					var moduleForCharacter = GameManager.Instance.Mission.CurrentModule;
					if (moduleForCharacter == null) return false;
					if (CombatManager.Instance.State != TypeOfActionState.Thinking || CombatManager.Instance.CurrentCharacter == null) return false;
					return CombatManager.Instance.CurrentCharacter.DataId == condition.value;
				case TypeOfTutCondition.mission:
					Mission mission = GameManager.Instance.Mission;
					if (mission == null) return false;
					// Ignores value and only checks that the mission is finished.
					return mission.State == TypeOfPartState.finished;
				case TypeOfTutCondition.missionState:
					Mission missionForState = GameManager.Instance.Mission;
					if (missionForState == null) return false;
					// Compares the mission state's enum name with value.
					return missionForState.State.ToString() == condition.value;
				case TypeOfTutCondition.finishedModuleType:
					if (GameManager.Instance.Mission == null) return false;
					var moduleForFinishedType = GameManager.Instance.Mission.CurrentModule;
					if (moduleForFinishedType == null || moduleForFinishedType.State != TypeOfPartState.finished) return false;
					return moduleForFinishedType.ModuleInfo.moduleType == condition.value;
				case TypeOfTutCondition.finishedModuleId:
					if (GameManager.Instance.Mission == null) return false;
					var moduleForFinishedId = GameManager.Instance.Mission.CurrentModule;
					if (moduleForFinishedId == null || moduleForFinishedId.State != TypeOfPartState.finished) return false;
					return moduleForFinishedId.ModuleInfo.moduleId == condition.value;
				case TypeOfTutCondition.guiScreen:
				    // Only winScreen and levelUpScreen are recognised, and only inside
				    // missionScene. Any other value is never met.
				    switch (condition.value)
				    {
				        case "winScreen":
				            if (GameManager.IsCurrentScene("missionScene") == false) return false;
				            GuiWinScreen guiWinScreen = GuiMissionManager.Instance.CurrentScreen as GuiWinScreen;
				            return guiWinScreen != null;
				        case "levelUpScreen":
				            if (GameManager.IsCurrentScene("missionScene") == false) return false;
				            GuiNewLevelScreen guiNewLevelScreen = GuiMissionManager.Instance.CurrentScreen as GuiNewLevelScreen;
				            return guiNewLevelScreen != null;
				        default:
				            return false;
				    }

			}

			// Reached only for enum members that have no case above.
			throw new ArgumentOutOfRangeException();
		}

	    public void LoadFirstScene()
	    {
            // Needs CurrentPhase, so call it after SetTutorialProgress has chosen a phase. It
            // first selects the phase's mission when connectedDataId is set, then loads the phase
            // scene.
            if (!string.IsNullOrEmpty(CurrentPhase.connectedDataId))
            {
                var missionById = MissionManager.Instance.GetMissionById(CurrentPhase.connectedDataId);
                MissionManager.Instance.SelectedMission = missionById;
            }
            GameManager.Instance.LoadScene(CurrentPhase.sceneName);
	    }
		#endregion
	}
}
