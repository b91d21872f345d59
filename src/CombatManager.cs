/*
 * Runs a turn-based battle between the player's field and the enemy field as a state machine
 * driven by the State property. Init gathers and sorts both sides into CombatCharacters and plays
 * spawn effects. Each phase then moves to the next: BattleInitialized, Reaction, TurnFinished,
 * TurnStart, Thinking, Attack, and back to Reaction. Many steps wait on animation controllers
 * whose callbacks set the next State, and each assignment runs its handler synchronously through
 * OnStateChanged. The phases share selectedTarget, itemToUse, ActionType, attackResult,
 * currentIndex and turnCharacters, so the order in which these are set matters. An optional
 * tutorial sequence can override turn order, targets and spells while it is unfinished.
 */
namespace BAT
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Tutorial;
	using UnityEngine;
	using AI;
	using UnityEngine.EventSystems;
	using Random = UnityEngine.Random;

	/// <summary>
	/// Class for storing combat data and processing separate battle stages (making turns, casting spells, etc.)
	/// processes the selection of various game objects
	/// </summary>
	public class CombatManager : Singleton<CombatManager>
	{
		#region Constants

		private const float HealthlessProbability = 0.66f;
		private const float SpellProbability = 0.85f;

		#endregion

		#region Events

		public Action<BattleCharacter, Backend.TypeOfAccount> AffectedToCharacter;

		public event TypedEventHandler<BattleCharacter> CurrentChanged;
		public event Action BattleWin;
		public event Action BattleLoose;
		public event Action<int> TurnChanged;
		public event Action BattleStarted;
		public event Action PlayerCharactersDead;
		public event Action<BattleCharacter, TypeOfActionState> StateChanged;

		#endregion

		#region Fields

		/// <summary>
		/// Both sides' battle commands in acting order. Init and every Turn change sort it with the
		/// default comparer; TryToResume re-sorts it so all player characters come first.
		/// </summary>
		public List<BattleCharacter> CombatCharacters = new List<BattleCharacter>();
		/// <summary>
		/// Backing field for State. ResetBattle and IsEndOfGame read or write it directly so the
		/// setter's events and dispatch are skipped.
		/// </summary>
		private TypeOfActionState state;
		[NonSerialized] public sMagicItem itemToUse;

		private readonly List<BattlefieldCell> highlighted = new List<BattlefieldCell>();

		public Mission OwnerMission;
		[SerializeField] private BattleCharacter currentCharacter;

		/// <summary>
		/// Position in CombatCharacters where ActivateCharacter starts its scan.
		/// OnTurnFinishedState advances it before each TurnStart, and the scan wraps it to 0 once
		/// it passes the end.
		/// </summary>
		public int currentIndex;

		/// <summary>
		/// Characters already handled this round: those that acted, were skipped, are dead or were
		/// revived. When it holds as many entries as CombatCharacters, ActivateCharacter starts a
		/// new Turn.
		/// </summary>
		private readonly List<BattleCharacter> turnCharacters = new List<BattleCharacter>();

		private bool _isTutorialSequenceFinished = false;
		
		/// <summary>
		/// Target for the action being prepared; EndUseItem falls back to SelectNearestHealthless
		/// when it is null.
		/// </summary>
		private BattleCharacter selectedTarget;
		/// <summary>
		/// Last enemy the player picked. SelectNearestHealthless reuses it for player characters
		/// while it is alive.
		/// </summary>
		private BattleCharacter previousTarget;

		private int turn;
		/// <summary>
		/// Current scripted step; while set and the sequence is unfinished it drives actor choice,
		/// target and spell.
		/// </summary>
		private sTutorialCombatTurn _tutorialTurn;

		/// <summary>
		/// Holds the character across the asynchronous damage-over-time animation so OnDotAnimated
		/// knows whose turn continues.
		/// </summary>
		private BattleCharacter dotCharacter;

		/// <summary>
		/// Отменить воскрешение воинов;
		/// </summary>
		private bool isCanceled;

		public float MinThinkTime = 0.5f;
		public float MaxThinkTime = 1.5f;

		public GameActionType ActionType;

		public float KilledDelay = 1f;
		private bool isStarted;
		private float time;
		/// <summary>
		/// Number of Killed events since the last reaction; a nonzero count makes
		/// OnReactionFinished wait KilledDelay before ending the turn.
		/// </summary>
		private int killed;
		/// <summary>
		/// When true, the State setter forces BattleFinished without raising events, and input and
		/// delayed attacks are ignored.
		/// </summary>
		public bool IsInterrupted;

		/// <summary>
		/// Screen position of the last touch that began, written by HasInput and read by
		/// SelectByInput and SelectCharacter.
		/// </summary>
		private Vector3 inputPosition;

		/// <summary>
		/// Result of the current action. The reaction phase feeds it to the revive, status-effect
		/// and buff animations.
		/// </summary>
		private TotalAttackResult attackResult = new TotalAttackResult();

		#endregion

		#region TotalAttackResult Methods

		/// <summary>
		/// Chooses and applies an action for an enemy or an autobattling character. An unfinished
		/// tutorial step takes priority. Otherwise the AI template's spell choice is used, and when
		/// there is none, the basic attack. Both paths end in EndUseItem.
		/// </summary>
		public TotalAttackResult MakeTurn()
		{
			var random = Random.value;
			AIManager.IsLOG = CurrentCharacter.Field == this.EnemyField;
			
			if (_tutorialTurn != null && !_isTutorialSequenceFinished)
			{
				return TutorialTurn();
			}

			var aiChoice = CurrentCharacter.MakeAIChoice(this);
			TotalAttackResult result;

			if (aiChoice != null)
			{
				ActionType = GameActionType.Spell;
				itemToUse = aiChoice.Spell;
				selectedTarget = aiChoice.SelectTarget(CurrentCharacter, this);
				result = EndUseItem(itemToUse);
			}
			else
			{
				ActionType = GameActionType.MainAttack;
				itemToUse = CurrentCharacter.AttackSpell;
				// With no AI template the target stays null, and EndUseItem then picks the weakest
				// reachable opponent.
				selectedTarget = CurrentCharacter.AiTemplate?.SelectMainAttackTarget(CurrentCharacter, this);
				result = EndUseItem(itemToUse);
			}

			result.AttackType = ActionType;
			return result;
		}

		/// <summary>
		/// Scripted variant of MakeTurn. A non-empty spellId selects that spell from the AI
		/// template, otherwise the basic attack is used. A non-empty target picks the first alive
		/// character with that DataId; otherwise the template chooses.
		/// </summary>
		private TotalAttackResult TutorialTurn()
		{
			AISpell aiChoice = null;
			
			if (!string.IsNullOrEmpty(_tutorialTurn.spellId))
			{
				ActionType = GameActionType.Spell;
				aiChoice = CurrentCharacter.AiTemplate.GetSpell(_tutorialTurn.spellId);
				itemToUse = aiChoice.Spell;
				if (!string.IsNullOrEmpty(_tutorialTurn.target))
				{
					selectedTarget = CombatCharacters.FirstOrDefault(x => x.IsAlive && x.DataId == _tutorialTurn.target);
				}
				else
				{
					selectedTarget = aiChoice.SelectTarget(CurrentCharacter, this);	
				}
			}
			else
			{
				ActionType = GameActionType.MainAttack;
				itemToUse = CurrentCharacter.AttackSpell;
				if (!string.IsNullOrEmpty(_tutorialTurn.target))
				{
					selectedTarget = CombatCharacters.FirstOrDefault(x => x.IsAlive && x.DataId == _tutorialTurn.target);
				}
				else
				{
					selectedTarget = CurrentCharacter.AiTemplate.SelectMainAttackTarget(CurrentCharacter, this);	
				}
			}
			
			var atResult = EndUseItem(itemToUse);
			atResult.AttackType = ActionType;
			return atResult;
		}

		/// <summary>
		/// Resolves the final target and splits it into the enemy and friend slots UseMagicItem
		/// expects. A target on the caster's own side becomes the friend and a random alive
		/// opponent fills the enemy slot; otherwise the reverse. For example, a healer picking ally
		/// A gets A as friend and a random enemy as enemy. If no target can be found, the battle is
		/// marked finished and an empty result is returned.
		/// </summary>
		private TotalAttackResult EndUseItem(sMagicItem item)
		{
			if (selectedTarget == null)
				SelectNearestHealthless();

			if (selectedTarget == null)
			{
				State = TypeOfActionState.BattleFinished;
				return new TotalAttackResult();
			}
			
			if (selectedTarget.Field == CurrentField)
			{
				var target = GetRandomTarget(OpponentField);
				return UseMagicItem(item, target, selectedTarget);
			}
			else
			{
				var target = GetRandomTarget(CurrentField);
				return UseMagicItem(item, selectedTarget, target);
			}
		}

		/// <summary>
		/// Returns the alive taunting character with the highest current health, or null when none
		/// taunts. Because the comparison is strict, a tie keeps the earlier one: taunters at 50
		/// and 50 give the first; 30 and 50 give the 50.
		/// </summary>
		private BattleCharacter SelectTaunt(List<BattleCharacter> command)
		{
			BattleCharacter selected = null;
			for (var i = 0; i < command.Count; i++)
			{
				BattleCharacter character = command[i];
				if (!character.IsAlive || !character.State.HasFlag(TypeOfStatusEffect.taunt)) continue;

				if (selected == null || selected.CurrentHealth < character.CurrentHealth)
					selected = character;
			}
			return selected;
		}

		/// <summary>
		/// Applies an item and merges equipment reactions into one result. Outside the tutorial,
		/// anything other than the basic attack must be recharged and the caster must not be
		/// silenced; otherwise an empty result is returned. Alive targets go into Friend and Enemy,
		/// dead ones into DeadFriend and DeadEnemy, so revival parts can reach them.
		/// </summary>
		public TotalAttackResult UseMagicItem(sMagicItem magicItem, BattleCharacter enemyTarget, BattleCharacter friendTarget)
		{
			var current = CurrentCharacter;
			if (magicItem == null)
			{
				Debug.Log("No spell for characterId: " + current.DataId);
				return new TotalAttackResult();
			}
			
			if (_tutorialTurn == null || _isTutorialSequenceFinished)
			{
				if (magicItem != current.AttackSpell)
				{
					if (!magicItem.IsRecharged || current.State.HasFlag(TypeOfStatusEffect.silence))
					{
						Debug.Log("Can't use spell");
						return new TotalAttackResult();
					}
				}
			}

			var selfCharacters = CurrentField.AliveCharacters;
			var oppCharacters = OpponentField.AliveCharacters;

			var attackData = new AttackData(current, CurrentField, OpponentField);
			if (friendTarget.IsAlive)
				attackData.Friend = friendTarget;
			else
				attackData.DeadFriend = friendTarget;

			if (enemyTarget.IsAlive)
				attackData.Enemy = enemyTarget;
			else
				attackData.DeadEnemy = enemyTarget;

			TotalAttackResult result;
			// The tutorial step is passed on only while the sequence is still running.
			var tutorialTurn = _isTutorialSequenceFinished ? null : _tutorialTurn;
			result = magicItem.Apply(attackData, tutorialTurn);

			EquipmentOnStrikeEffects(attackData, result);

			EquipmentOnHitEffects(attackData, result);

			// Energy drops to 0 after every use, including the basic attack, so the item has to
			// recharge again.
			magicItem.CurrentEnergy = 0;
			return result;
		}

		/// <summary>
		/// Runs only when the applied item is the caster's basic attack. The caster's OnStrikeSpell
		/// is then applied to the same AttackData and merged into the result.
		/// </summary>
		private void EquipmentOnStrikeEffects(AttackData attackData, TotalAttackResult result)
		{
			if (attackData.Self.AttackSpell != result.magicItem)
				return;
			
			var spell = attackData.Self.OnStrikeSpell;
			var resultSpell = spell.Apply(attackData, null);
			result.Merge(resultSpell);
		}

		/// <summary>
		/// For each damage entry on a character of the other side, that character's OnHitSpell runs
		/// with it as caster against the attacker's side and a random ally of its own as Friend.
		/// The count is taken before the loop, so entries added during the loop are not visited.
		/// </summary>
		private void EquipmentOnHitEffects(AttackData attackData, TotalAttackResult result)
		{
			var count = result.charResults.Count;
			if (count == 0) 
				return;
			
			for (int i = 0; i < count; i++)
			{
				CharacterAttackResult charResult = result.charResults[i];
				if (charResult.Affection != TypeOfCharacterAffection.damage) 
					continue;
				
				if (charResult.Character.Field == attackData.Self.Field)
					continue;
				
				BattleCharacter maker = charResult.Character;
				var target = GetRandomTarget(maker.Field);
				var data = new AttackData(maker, maker.Field, attackData.Self.Field);
				data.Friend = target;
				var spellResult = maker.OnHitSpell.Apply(data, null);
				result.Merge(spellResult);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// True when any alive opponent of the current side carries taunt.
		/// </summary>
		public bool IsTaunted
		{
			get
			{
				bool result = false;
				OpponentField.AliveCharacters.ForEach((BattleCharacter character) =>
				{
					if (character.State.HasFlag(TypeOfStatusEffect.taunt)) result = true;
				});
				return result;
			}
		}

		public bool IsAutobattle { get; private set; }

		/// <summary>
		/// Setting the same value does nothing. While interrupted, any new value becomes
		/// BattleFinished silently. Otherwise StateChanged is raised and OnStateChanged runs, which
		/// may set State again, so transitions nest on the call stack until one waits on an
		/// animation or timer.
		/// </summary>
		public TypeOfActionState State
		{
			get { return state; }
			set
			{
				if (state == value)
					return;

				if (IsInterrupted)
				{
					state = TypeOfActionState.BattleFinished;
					return;
				}

				state = value;

				if (StateChanged != null)
					StateChanged(currentCharacter, state);

				OnStateChanged();
			}
		}

		public List<BattlefieldCell> Highlighted
		{
			get { return highlighted; }
		}

		public Battlefield PlayerField
		{
			get { return OwnerMission.PlayerField; }
		}

		public Battlefield EnemyField
		{
			get { return OwnerMission.EnemyField; }
		}

		/// <summary>
		/// With no current character, CurrentField is null and never equals PlayerField, so
		/// PlayerField is returned.
		/// </summary>
		public Battlefield OpponentField
		{
			get
			{
				if (CurrentField == PlayerField)
					return EnemyField;
				else
					return PlayerField;
			}
		}

		public bool IsEnemy
		{
			get { return (CurrentCharacter != null && CurrentCharacter.Field == this.EnemyField); }
		}

		/// <summary>
		/// The new value must not be null: OnCurrentChanged selects its cell right after
		/// assignment.
		/// </summary>
		public BattleCharacter CurrentCharacter
		{
			get { return currentCharacter; }
			set
			{
				if (currentCharacter != null)
				{
					currentCharacter.Cell.Select(TypeOfCellSelection.None);
				}

				currentCharacter = value;

				OnCurrentChanged(currentCharacter);
			}
		}

		public Battlefield CurrentField
		{
			get
			{
				if (CurrentCharacter == null)
					return null;

				return CurrentCharacter.Field;
			}
		}

		#endregion

		#region Unity Methods

		/// <summary>
		/// Input is polled every frame, but UpdateInput acts only on a manual player turn in
		/// Thinking.
		/// </summary>
		private void Update()
		{
			UpdateInput();
		}

		#endregion

		#region Methods

		private void OnBattleStarted()
		{
			if (BattleStarted != null)
			{
				BattleStarted();
			}
		}

		/// <summary>
		/// Runs only from None, so ResetBattle must be called between battles. Combat proceeds when
		/// the spawn animation's callback sets BattleInitialized.
		/// </summary>
		public void Init()
		{
			Debug.Log("CombatManager init");
			if (State != TypeOfActionState.None)
			{
				return;
			}

			CombatCharacters.Clear();
			currentCharacter = null;
			itemToUse = null;
			// If turn is already 0 the setter returns early, so the list and index are reset
			// explicitly below.
			Turn = 0;
			CombatCharacters.Clear();
			CombatCharacters.AddRange(PlayerField.BattleCommand);
			CombatCharacters.AddRange(EnemyField.BattleCommand);
			// -1 makes the increment in the first OnTurnFinishedState land on index 0.
			currentIndex = -1;
			CombatCharacters.Sort();

			InitSpawnEffects();
		}

		/// <summary>
		/// Returns the manager to None after a battle so the next battle's Init runs.
		/// </summary>
		public void ResetBattle()
		{
			// Writing the field skips the setter, because OnStateChanged has no case for None and
			// would throw.
			state = TypeOfActionState.None;
			attackResult = new TotalAttackResult();
		}

		private void InitSpawnEffects()
		{
			StatusEffectAnimationController.Instance.AnimateSpawnState(CombatCharacters, OnSpawnEffectInited);
		}

		private void OnSpawnEffectInited()
		{
			State = TypeOfActionState.BattleInitialized;
		}

		/// <summary>
		/// A new turn starts a new round: acted marks are cleared, order is re-sorted and scanning
		/// restarts at index 0.
		/// </summary>
		public int Turn
		{
			get { return turn; }
			set
			{
				if (turn == value)
					return;

				turn = value;

				turnCharacters.Clear();
				CombatCharacters.Sort();
				currentIndex = 0;

				if (TurnChanged != null)
					TurnChanged(turn);
			}
		}

		/// <summary>
		/// Picks the next character to act. Dead characters are first marked as handled so they
		/// count toward the round, and a full round triggers Turn++. The tutorial may choose the
		/// actor next. Otherwise CombatCharacters is scanned from currentIndex, wrapping at the
		/// end, and the first unmarked alive character is selected. Unmarked dead ones are marked
		/// and skipped.
		/// </summary>
		private void ActivateCharacter()
		{
			if (State == TypeOfActionState.None)
			{
				HideSelectedCells();
				return;
			}

			if (ActionType == GameActionType.Consumable)
			{
				// A consumable is a free action: the step OnTurnFinishedState took is taken back.
				currentIndex--;
				OnCurrentChanged(CurrentCharacter);
				BeginAtack();
				return;
			}

			var count = CombatCharacters.Count;

			for (int i = 0; i < count; i++)
			{
				var character = CombatCharacters[i];
				if (!character.IsAlive && !turnCharacters.Contains(character))
				{
					turnCharacters.Add(character);
				}
			}

			// Turn++ clears turnCharacters and resets currentIndex to 0 through the setter, so the
			// scan below starts a new round.
			if (turnCharacters.Count == count)
			{
				Turn++;
				StatusEffectAnimationController.Instance.OnStartTurn(CombatCharacters);
				
			}

			if (TutorialSelectCurrentCharacter())
				return;
			
			// At most count entries are checked, one full pass. If every entry is already marked,
			// nothing is selected and State does not change.
			for (int i = 0; i < count; ++i)
			{
				if (currentIndex >= count)
				{
					currentIndex = 0;
				}

				// Example with four characters and currentIndex 2: if index 2 is marked and index
				// 3 is an alive unmarked character, index 3 is selected and currentIndex stays 3
				// until OnTurnFinishedState advances it.
				var character = CombatCharacters[currentIndex];
				if (!turnCharacters.Contains(character))
				{
					turnCharacters.Add(character);
					if (character.IsAlive)
					{
						OnCharacterSelected(character);
						return;
					}
				}

				currentIndex++;
			}
		}

		/// <summary>
		/// Advances the tutorial sequence and selects its actor, returning true when one was
		/// chosen. It returns false once the tutorial is hard-finished or the last step has passed,
		/// which sets _isTutorialSequenceFinished for good.
		/// </summary>
		private bool TutorialSelectCurrentCharacter()
		{
			if (TutorialManager.Instance.IsHardFinished || _isTutorialSequenceFinished)
			{
				return false;
			}
			
			List<sTutorialCombatTurn> tutorialSequence = TutorialManager.Instance.CurrentPhase.combatSequence;
			if (_tutorialTurn == null)
			{
				_tutorialTurn = tutorialSequence.FirstOrDefault();
			}
			else
			{
				int idx = tutorialSequence.IndexOf(_tutorialTurn);
				if (idx + 1 >= tutorialSequence.Count)
				{
					_isTutorialSequenceFinished = true;
					return false;
				}

				// Steps without a target are taken at once. Steps with a target are skipped when
				// their actor or target is no longer alive. For example, from step A with B's
				// target dead and C valid, C becomes current. If every remaining step is skipped,
				// the last one examined stays current.
				for (int i = idx + 1; i < tutorialSequence.Count; ++i)
				{
					_tutorialTurn = tutorialSequence[i];
					if (string.IsNullOrEmpty(_tutorialTurn.target))
					{
						break;
					}

					BattleCharacter actor = CombatCharacters.FirstOrDefault(
						x => x.IsAlive && x.DataId == _tutorialTurn.characterId);

					if (actor == null)
					{
						continue;
					}
					
					BattleCharacter target = CombatCharacters.FirstOrDefault(
						x => x.IsAlive && x.DataId == _tutorialTurn.target);

					if (target != null)
					{
						break;
					}
				}
			}

			// The actor must be alive and must not have acted yet this round.
			BattleCharacter tutorialCharacter = CombatCharacters.FirstOrDefault(
				x => x.DataId == _tutorialTurn.characterId  && x.IsAlive && !turnCharacters.Contains(x));

			if (tutorialCharacter == null)
			{
				Debug.LogError("Tutorial error finding character -> _tutorialTurn.characterId: " + _tutorialTurn.characterId);
			}
			
			turnCharacters.Add(tutorialCharacter);

			if (!string.IsNullOrEmpty(_tutorialTurn.target) && tutorialCharacter != null)
			{
				BattleCharacter target = CombatCharacters.FirstOrDefault(x => x.IsAlive && x.DataId == _tutorialTurn.target);
				if (target != null)
				{
					// With isNeedToSelect, the preset target is swapped for another alive
					// character on the same field, when there is one.
					if (_tutorialTurn.isNeedToSelect)
					{
						BattleCharacter other = target.Field.AliveCharacters.FirstOrDefault(x => x != target);
						if (other != null)
						{
							target = other;
						}
					}
					
					// A player actor gets the target through previousTarget, which BeginAtack's
					// selection then picks up. An enemy actor gets it as selectedTarget for
					// MakeTurn.
					if (tutorialCharacter.Field == PlayerField && target.Field != PlayerField)
					{
						previousTarget = target;
					}
					else if (tutorialCharacter.Field != PlayerField)
					{
						selectedTarget = target;
					}
				}
			}

			if (tutorialCharacter != null)
			{
				OnCharacterSelected(tutorialCharacter);
				return true;
			}

			return false;
		}

		/// <summary>
		/// StartOfTurn may change health through effects over time. If health changed, the turn
		/// continues in OnDotAnimated after the animation; otherwise it continues here. A stunned
		/// character stays marked as handled and the next one is activated.
		/// </summary>
		private void OnCharacterSelected(BattleCharacter character)
		{
			int health = character.CurrentHealth;
			character.StartOfTurn();
			int healthChange = character.CurrentHealth - health;
			if (healthChange != 0)
			{
				dotCharacter = character;
				AttackAnimationController.Instance.AnimateDot(character, healthChange, OnDotAnimated);
			}
			else
			{
				if (!character.State.HasFlag(TypeOfStatusEffect.stunned))
				{
					CurrentCharacter = character;
					BeginAtack();
					// BeginAtack returns before setting Thinking during autobattle, so this line
					// enters Thinking in that mode. Otherwise the setter sees the same value and
					// does nothing.
					State = TypeOfActionState.Thinking;
				}
				else
				{
					ActivateCharacter();
				}
			}
		}

		/// <summary>
		/// Continuation after the damage-over-time animation. A character killed by the tick is set
		/// dead, and the next one acts unless that death ended the battle.
		/// </summary>
		private void OnDotAnimated()
		{
			
			if (dotCharacter.IsAlive)
			{
				
				if (!dotCharacter.State.HasFlag(TypeOfStatusEffect.stunned))
				{
					CurrentCharacter = dotCharacter;
					BeginAtack();
					State = TypeOfActionState.Thinking;
				}
				else
				{
					ActivateCharacter();
				}
				
			}
			else
			{	
				dotCharacter.SetDeadState();
				if (!IsEndOfGame())
				{
					ActivateCharacter();
				}
			}
		}

		/// <summary>
		/// Marks revival as declined, so the end check reports a wiped player side as a loss
		/// instead of raising PlayerCharactersDead.
		/// </summary>
		public void CancelRevive()
		{
			if (this.State == TypeOfActionState.None)
				return;

			isCanceled = true;
			IsEndOfGame();
		}

		private void OnPlayerCharactersDead()
		{
			if (PlayerCharactersDead != null)
				PlayerCharactersDead();
		}

		/// <summary>
		/// Returns true when no battle is running or the battle has ended. The player side is
		/// checked first, so if both sides are wiped at once the player-side outcome wins. That
		/// outcome is PlayerCharactersDead, or a loss once revival is canceled.
		/// </summary>
		private bool IsEndOfGame()
		{
			if (state == TypeOfActionState.None)
				return true;

			var isThereAlive = PlayerField.BattleCommand.Any(x => x.IsAlive);

			if (isThereAlive == false)
			{
				if (!isCanceled)
				{
					OnPlayerCharactersDead();
					return true;
				}
				else
				{
					OnBattleFinished(false);
					return true;
				}
			}

			isThereAlive = EnemyField.BattleCommand.Any(x => x.IsAlive);
			if (isThereAlive == false)
			{
				OnBattleFinished(true);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Revives every character of the player command and, once the animation ends, clears the
		/// round marks and re-sorts player-first. It then continues through OnTurnFinishedState
		/// directly, which advances currentIndex and starts the next turn.
		/// </summary>
		public void TryToResume()
		{
			ReviveAnimations(PlayerField.BattleCommand, () =>
			{
				turnCharacters.Clear();

				CombatCharacters.Sort(SortCharactersByCommand);

				OnTurnFinishedState();
			});
		}

		/// <summary>
		/// Orders player characters before enemies and treats characters on the same side as equal.
		/// List.Sort is not stable, so order within a side may change.
		/// </summary>
		private int SortCharactersByCommand(BattleCharacter first, BattleCharacter second)
		{
			if (first.Field == second.Field)
				return 0;
			if (first.Field == PlayerField)
				return -1;

			return 1;
		}

		/// <summary>
		/// BattleFinished is set first so its handler drops Killed subscriptions and clears targets
		/// and item. The current character's transform is then snapped back to its cell, and
		/// highlights are cleared before the win or loss event fires.
		/// </summary>
		private void OnBattleFinished(bool isPlayerWin)
		{
			this.State = TypeOfActionState.BattleFinished;
			StatusEffectAnimationController.Instance.HideActive();
			if (CurrentCharacter != null)
			{
				CurrentCharacter.Transf.position = CurrentCharacter.Cell.Transf.position;
			}

			StopAllCoroutines();
			if (CurrentCharacter != null)
			{
				CurrentCharacter.Cell.Select(TypeOfCellSelection.None);
			}

			HideSelectedCells();

			if (isPlayerWin)
			{
				if (BattleWin != null)
				{
					BattleWin();
				}
			}
			else
			{
				if (BattleLoose != null)
				{
					BattleLoose();
				}
			}
		}

		/// <summary>
		/// Prepares the current character's basic attack. A target is preselected and, for a player
		/// character, highlighted. Outside autobattle the current cell is marked, the item is set
		/// and Thinking is entered.
		/// </summary>
		public void BeginAtack()
		{
			if (state == TypeOfActionState.None)
				return;

			HideSelectedCells();

			this.ActionType = GameActionType.MainAttack;
			SelectNearestHealthless(!IsEnemy);

			if (this.IsAutobattle)
				return;

			CurrentCharacter.Cell.Select(TypeOfCellSelection.Current);
			itemToUse = CurrentCharacter.AttackSpell;
			this.State = TypeOfActionState.Thinking;
		}

		/// <summary>
		/// Найти ближайшего бойца с наименьшим здоровьем
		/// </summary>
		private void SelectNearestHealthless(bool isHighlight = false)
		{
			selectedTarget = null;
			BattleCharacter target = null;
			var characters = new List<BattleCharacter>();

			// A player character keeps the remembered enemy while it is alive, unless another
			// enemy taunts and the remembered one does not.
			if (!IsEnemy && previousTarget != null && previousTarget.IsAlive)
			{
				selectedTarget = previousTarget;
				var taunter =
					EnemyField.BattleCommand.FirstOrDefault(x => x.State.HasFlag(TypeOfStatusEffect.taunt));

				if (taunter != null && taunter != selectedTarget && !selectedTarget.State.HasFlag(TypeOfStatusEffect.taunt))
				{
					selectedTarget = taunter;
				}

				if (isHighlight)
				{
					highlighted.Add(selectedTarget.Cell);
					HighlighteCells(TypeOfCellSelection.Enemy);
				}

				return;
			}

			// characters collects every candidate that ties for the current best; a better
			// candidate empties it first.
			for (var i = 0; i < OpponentField.BattleCommand.Count; i++)
			{
				BattleCharacter candidate = OpponentField.BattleCommand[i];
				if (!candidate.IsAlive) continue;

				if (target == null)
				{
					characters.Clear();
					characters.Add(candidate);
					target = candidate;
				}
				else if (candidate.State.HasFlag(TypeOfStatusEffect.taunt) && !target.State.HasFlag(TypeOfStatusEffect.taunt))
				{
					target = candidate;
					characters.Clear();
					characters.Add(candidate);
				}
				else if (!candidate.State.HasFlag(TypeOfStatusEffect.taunt) && target.State.HasFlag(TypeOfStatusEffect.taunt))
				{
					continue;
				}
				else if (candidate.CurrentHealth < target.CurrentHealth)
				{
					characters.Clear();
					characters.Add(candidate);
					target = candidate;
				}
				else if (candidate.CurrentHealth == target.CurrentHealth)
				{
					characters.Add(candidate);
				}
			}

			selectedTarget = characters.Random();
			if (selectedTarget == null)
			{
				Debug.LogError("No Targets! BUG! Current character: " + this.CurrentCharacter);
				return;
			}

			if (isHighlight)
			{
				highlighted.Add(selectedTarget.Cell);
				HighlighteCells(TypeOfCellSelection.Enemy);
			}
		}

		private void SelectFriends()
		{
			foreach (BattleCharacter friend in CurrentField.AliveCharacters)
			{
				highlighted.Add(friend.Cell);
			}
		}

		/// <summary>
		/// Highlights alive opponents, but if any of them taunts, only taunters remain. The first
		/// taunter clears the non-taunters added before it.
		/// </summary>
		private void SelectEnemies()
		{
			bool tauntFlag = false;
			foreach (BattleCharacter enemy in OpponentField.AliveCharacters)
			{
				bool tauntState = enemy.State.HasFlag(TypeOfStatusEffect.taunt);
				if (tauntState && !tauntFlag)
				{
					tauntFlag = true;
					highlighted.Clear();
				}

				if (tauntFlag)
				{
					if (tauntState)
					{
						highlighted.Add(enemy.Cell);
					}
				}
				else
				{
					highlighted.Add(enemy.Cell);
				}
			}
		}

		/// <summary>
		/// Highlights the cells an item may target according to its PriorityTarget. The player's
		/// tap then picks the target through SelectByInput.
		/// </summary>
		private void BeginUseItem(sMagicItem item)
		{
			HideSelectedCells();

			itemToUse = item;

			TypeOfTarget target = item.PriorityTarget;
			switch (target)
			{
				case TypeOfTarget.self:

					highlighted.Add(CurrentCharacter.Cell);
					HighlighteCells(TypeOfCellSelection.Ally);
					break;
				case TypeOfTarget.friend:
					SelectFriends();
					HighlighteCells(TypeOfCellSelection.Ally);
					break;
				case TypeOfTarget.enemy:
					SelectEnemies();
					HighlighteCells(TypeOfCellSelection.EnemySelection);
					break;
				case TypeOfTarget.allEnemies:
					SelectEnemies();
					HighlighteCells(TypeOfCellSelection.EnemySelection);
					break;
				case TypeOfTarget.allFriends:
					SelectFriends();
					HighlighteCells(TypeOfCellSelection.Ally);
					break;
				default:
					Debug.Log("Priority target type: " + target);
					break;
			}
		}

		private void HideCells()
		{
			foreach (BattlefieldCell cell in PlayerField.Cells)
			{
				cell.Select(TypeOfCellSelection.None);
			}

			foreach (BattlefieldCell cell in EnemyField.Cells)
			{
				cell.Select(TypeOfCellSelection.None);
			}
		}

		/// <summary>
		/// Brings every alive character in the list to zero health, then ends the turn so the end
		/// check runs. If State is already TurnFinished, the setter ignores the assignment.
		/// </summary>
		public void KillAll(List<BattleCharacter> characters)
		{
			foreach (BattleCharacter character in characters)
			{
				if (character.IsAlive)
				{
					character.ModifyHealth(-1 * character.CurrentHealth);
				}
			}

			State = TypeOfActionState.TurnFinished;
		}

		public void KillAllPlayer()
		{
			KillAll(PlayerField.BattleCommand);
		}

		public void KillAllEnemy()
		{
			KillAll(EnemyField.BattleCommand);
		}
	

		/// <summary>
		/// Clears every cell highlight, marks the new current cell and drops any chosen item before
		/// CurrentChanged is raised.
		/// </summary>
		protected virtual void OnCurrentChanged(BattleCharacter sender)
		{
			HideCells();
			CurrentCharacter.Cell.Select(TypeOfCellSelection.Current);
			itemToUse = null;

			if (this.CurrentChanged != null)
			{
				this.CurrentChanged(sender);
			}
		}

		/// <summary>
		/// Включить режим автобоя
		/// </summary>
		public void StartAutoBattle(bool value)
		{
			IsAutobattle = value;

			if (State == TypeOfActionState.Thinking)
			{
				if (IsAutobattle)
				{
					MakeAttackTurn();
				}
				else if (CurrentCharacter.Field == EnemyField)
				{
					MakeAttackTurn();
				}
				else
				{
					this.BeginAtack();
				}
			}
		}

		public void StartAction()
		{
			isStarted = true;
			ActionType = GameActionType.MainAttack;
		}

		public bool IsStarted
		{
			get { return isStarted; }
		}

		/// <summary>
		/// Performs attack
		/// </summary>
		public void Attack()
		{
			if (State != TypeOfActionState.Thinking)
				return;

			State = TypeOfActionState.Attack;
			GC.Collect();
		}

		private void OnKilled(BattleCharacter character)
		{
			killed++;
		}

		/// <summary>
		/// Dispatches each new state to its handler. Killed subscriptions are added on
		/// BattleInitialized and removed on BattleFinished, so kills are counted only during a
		/// battle. Any other state, including None, throws.
		/// </summary>
		private void OnStateChanged()
		{
			if (IsInterrupted)
				return;

			switch (state)
			{
				case TypeOfActionState.BattleFinished:
					foreach (BattleCharacter character in CombatCharacters)
					{
						character.Killed -= this.OnKilled;
					}

					OnBattleFinishedState();
					break;
				case TypeOfActionState.BattleInitialized:
					OnBattleInitializedState();
					foreach (var character in CombatCharacters)
						character.Killed += OnKilled;

					break;
				case TypeOfActionState.TurnStart:
					OnStartTurnState();
					break;
				case TypeOfActionState.Thinking:
					OnThinkingState();
					break;
				case TypeOfActionState.Attack:
					OnAttackState();
					break;
				case TypeOfActionState.Riposte:
					OnRiposteState();
					break;
				case TypeOfActionState.Reaction:
					OnReactionState();
					break;
				case TypeOfActionState.TurnFinished:
					OnTurnFinishedState();
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void OnBattleFinishedState()
		{
			previousTarget = null;
			turnCharacters.Clear();
			selectedTarget = null;
			itemToUse = null;
		}

		/// <summary>
		/// Reaction runs at once with an empty result, so the first turn starts through the normal
		/// reaction-to-TurnFinished path.
		/// </summary>
		private void OnBattleInitializedState()
		{
			StatusEffectAnimationController.Instance.ShowActive();
			State = TypeOfActionState.Reaction;
			OnBattleStarted();
		}

		private void OnStartTurnState()
		{
			attackResult = new TotalAttackResult();
			ActivateCharacter();
		}

		/// <summary>
		/// An enemy or autobattling character attacks after a random delay between MinThinkTime and
		/// MaxThinkTime, for example 0.5 to 1.5 seconds. A player waits for input.
		/// </summary>
		private void OnThinkingState()
		{
			if (IsEnemy || IsAutobattle)
			{
				var time = Random.Range(MinThinkTime, MaxThinkTime);
				MonoExt.InvokeAction(this, OnEndThinking, time);
			}
		}

		/// <summary>
		/// Checked again because the battle may have been interrupted during the delay.
		/// </summary>
		private void OnEndThinking()
		{
			if (!IsInterrupted)
				State = TypeOfActionState.Attack;
		}

		/// <summary>
		/// Executes the prepared action. AI and autobattle go through MakeTurn; the player's choice
		/// goes through EndUseItem by ActionType, and a used consumable is removed from inventory.
		/// The matching animation controller then calls OnAttackFinished, which enters Reaction.
		/// </summary>
		private void OnAttackState()
		{
			currentCharacter.Cell.Select(TypeOfCellSelection.None);
			HideSelectedCells();

			attackResult = new TotalAttackResult();

			if (IsAutobattle || IsEnemy)
			{
				attackResult = MakeTurn();
			}
			else
			{
				switch (ActionType)
				{
					case GameActionType.MainAttack:
						attackResult = EndUseItem(currentCharacter.AttackSpell);
						break;
					case GameActionType.Spell:
						attackResult = EndUseItem(itemToUse);
						break;
					case GameActionType.Consumable:
						attackResult = EndUseItem(itemToUse);
						sConsumable consumable = itemToUse as sConsumable;
						if (consumable != null)
						{
							PlayerManager.Instance.SubtractConsumable(itemToUse.dataId, 1, OwnerMission.MissionId);
						}

						break;
				}

				attackResult.AttackType = ActionType;
			}
			
			if (this.ActionType != GameActionType.Consumable)
				AttackAnimationController.Instance.Animate(attackResult, OnAttackFinished);
			else
				ConsumableAnimationController.Instance.Animate(attackResult, OnAttackFinished);
		}

		private void OnRiposteState()
		{
		}

		/// <summary>
		/// Raises AttackFinished, then chains animations: revive, status effects, buffs, and
		/// finally OnReactionFinished.
		/// </summary>
		private void OnReactionState()
		{
			OnAttackFinishedEH();
			ReviveAnimations();
		}

		/// <summary>
		/// Ends the battle if a side is wiped; otherwise advances the order index and starts the
		/// next turn.
		/// </summary>
		private void OnTurnFinishedState()
		{
			if (IsEndOfGame())
			{
				return;
			}

			currentIndex++;
			State = TypeOfActionState.TurnStart;
		}

		private void ReviveAnimations()
		{
			if (attackResult.reviveCharacters.Count != 0)
			{
				ReviveAnimations(attackResult.reviveCharacters, OnReviveAnimationsFinished);
			}
			else
			{
				OnReviveAnimationsFinished();
			}
		}

		/// <summary>
		/// Revived characters are marked as handled so they do not act again this round. The
		/// controller invokes the callback when the animation ends.
		/// </summary>
		private void ReviveAnimations(List<BattleCharacter> characters, Action callback)
		{
			foreach (BattleCharacter character in characters)
			{
				if (!turnCharacters.Contains(character))
					turnCharacters.Add(character);

				character.StartReviveAnimation();
			}

			ReviveAnimationsController.Instance.Animate(characters, callback);
		}

		private void OnReviveAnimationsFinished()
		{
			StatusEffectAnimationController.Instance.AnimateAttackResult(attackResult,
				OnStatusEffectsAnimationsFinished);
		}


		private void OnStatusEffectsAnimationsFinished()
		{
			BuffsAnimationController.Instance.Animate(attackResult, OnReactionFinished);
		}

		/// <summary>
		/// Kills add a KilledDelay wait, and the count is checked again afterwards, so kills during
		/// the wait extend it. For example, 2 kills reset the count to 0 and wait 1 second; with
		/// none new, the turn then finishes.
		/// </summary>
		private void OnReactionFinished()
		{
			if (killed != 0)
			{
				killed = 0;
				MonoExt.InvokeAction(this, OnReactionFinished, KilledDelay);
			}
			else
			{
				State = TypeOfActionState.TurnFinished;
			}
		}

		public event Action<TotalAttackResult> AttackFinished;

		private void OnAttackFinished()
		{
			State = TypeOfActionState.Reaction;
		}

		private void OnAttackFinishedEH()
		{
			if (this.AttackFinished != null)
				AttackFinished(attackResult);
		}

		private void OnRiposteStarted(BattleCharacter character)
		{
		}

		/// <summary>
		/// Reads taps only on a manual player turn in Thinking with a current character, and not
		/// during a scripted tutorial step that needs no selection.
		/// </summary>
		private void UpdateInput()
		{
			if (IsInterrupted)
				return;

			if (IsAutobattle)
				return;

			if (State != TypeOfActionState.Thinking)
				return;

			if (IsEnemy)
				return;

			if (this.CurrentCharacter == null)
			{
				return;
			}

			if (_tutorialTurn != null && !_tutorialTurn.isNeedToSelect &&  !_isTutorialSequenceFinished)
			{
				return;
			}
			
			if (!HasInput())
				return;

			OnPlayerInput();
		}

		/// <summary>
		/// Applies a tapped target. Enemies are remembered in previousTarget. A basic attack only
		/// moves the highlight and waits for a separate Attack call; spells and consumables fire at
		/// once.
		/// </summary>
		public void OnPlayerInput()
		{
			BattleCharacter character = SelectByInput();
			if (character == null)
				return;

			selectedTarget = character;
			
			if (selectedTarget.Field != PlayerField)
			{
				previousTarget = selectedTarget;
			}

			switch (this.ActionType)
			{
				case GameActionType.MainAttack:
					HideSelectedCells();
					highlighted.Add(selectedTarget.Cell);
					HighlighteCells(TypeOfCellSelection.Enemy);
					break;
				case GameActionType.Spell:
					Attack();
					break;
				case GameActionType.Consumable:
					Attack();
					break;
			}
		}

		/// <summary>
		/// Атаковать определенного игрока
		/// </summary>
		public void AttackTarget(BattleCharacter character)
		{
			selectedTarget = character;
			Attack();
		}

		/// <summary>
		/// Returns true in case of user input
		/// </summary>
		private bool HasInput()
		{
			if (Input.touchCount > 0)
			{
				foreach (Touch touch in Input.touches)
				{
					if (touch.phase == TouchPhase.Began)
					{
						if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
						{
							return false;
						}

						inputPosition = touch.position;
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Keeps any target chosen already and selects the weakest reachable opponent only when
		/// none was chosen.
		/// </summary>
		public void MakeAttackTurn()
		{
			if (state == TypeOfActionState.None)
				return;

			if (selectedTarget == null)
				SelectNearestHealthless();

			ActionType = GameActionType.MainAttack;

			Attack();
		}

		/// <summary>
		/// Prepares the special spell. An enemy-targeting spell fires at once and returns true.
		/// Otherwise allies are highlighted, dead ones for a revival part and alive ones otherwise,
		/// and false tells the caller to wait for a tap.
		/// </summary>
		public bool MakeSpellTurn()
		{
			if (state == TypeOfActionState.None)
				return false;

			ActionType = GameActionType.Spell;
			itemToUse = CurrentCharacter.SpecialSpell;

			TypeOfTarget target = itemToUse.PriorityTarget;
			var hasEnemies = target == TypeOfTarget.allEnemies || target == TypeOfTarget.enemy;
			if (hasEnemies)
			{
				Attack();
				return true;
			}

			HideSelectedCells();

			if (itemToUse.PriorityPart is sRevival)
			{
				foreach (BattleCharacter friend in CurrentField.BattleCommand)
				{
					if (!friend.IsAlive)
						highlighted.Add(friend.Cell);
				}
			}
			else
			{
				SelectFriends();
			}

			HighlighteCells(TypeOfCellSelection.Ally);
			return false;
		}

		public void MakeConsumableTurn(sConsumable item)
		{
			if (state == TypeOfActionState.None)
				return;

			ActionType = GameActionType.Consumable;

			itemToUse = item;

			BeginUseItem(item);
		}

		/// <summary>
		/// Picks uniformly among alive characters, or returns null when none is alive. The integer
		/// Random.Range excludes its upper bound, so 3 eligibles give an index from 0 to 2.
		/// </summary>
		private static BattleCharacter GetRandomTarget(Battlefield field)
		{
			List<BattleCharacter> eligibles = field.AliveCharacters;
			if (eligibles.Count == 0)
			{
				return null;
			}

			int index = Random.Range(0, eligibles.Count);
			return eligibles[index];
		}

		/// <summary>
		/// Maps the last tap to a valid target. A scripted tutorial step returns its preset target.
		/// Otherwise a 2D ray along the camera's forward axis finds a character or the occupant of
		/// a tapped cell. A revival item needs a dead character, any other item a living one.
		/// Enemy-targeting items accept only enemy-field characters, and only taunters while any
		/// alive enemy taunts; other items accept only player-field characters.
		/// </summary>
		private BattleCharacter SelectByInput()
		{
			if (_tutorialTurn != null && !_isTutorialSequenceFinished && !_tutorialTurn.isNeedToSelect)
			{
				if (!string.IsNullOrEmpty(_tutorialTurn.target))
				{
					return CombatCharacters.FirstOrDefault(
						x => x.IsAlive && x.DataId == _tutorialTurn.target);
				}
				
				return null;
			}
			TypeOfTarget priorityTarget = this.itemToUse.PriorityTarget;
			Vector3 point = Camera.main.ScreenToWorldPoint(inputPosition);
			Ray ray = new Ray(point, Camera.main.transform.forward);
			RaycastHit2D rayIntersection = Physics2D.GetRayIntersection(ray);
			if (rayIntersection.collider == null)
			{
				return null;
			}

			BattleCharacter character = rayIntersection.collider.GetComponent<BattleCharacter>();
			if (character == null)
			{
				BattlefieldCell cell = rayIntersection.collider.GetComponent<BattlefieldCell>();
				if (cell != null)
				{
					character = cell.BCharacter;
				}
			}

			if (character == null)
			{
				return null;
			}

			if (this.itemToUse.PriorityPart is sRevival)
			{
				if (character.IsAlive)
				{
					return null;
				}
			}
			else if (!character.IsAlive)
			{
				return null;
			}

			bool targetsEnemies = priorityTarget == TypeOfTarget.allEnemies || priorityTarget == TypeOfTarget.enemy;
			if (targetsEnemies)
			{
				if (character.Field == EnemyField)
				{
					if (this.itemToUse.PriorityPart is sRevival)
					{
						return character;
					}

					BattleCharacter taunter = this.EnemyField.AliveCharacters.FirstOrDefault((BattleCharacter x) => x.State.HasFlag(TypeOfStatusEffect.taunt));
					if (taunter == null)
					{
						return character;
					}

					if (character.State.HasFlag(TypeOfStatusEffect.taunt))
					{
						return character;
					}
				}
			}
			else if (character.Field == PlayerField)
			{
				return character;
			}

			return null;
		}


		/// <summary>
		/// Raycasts the last tap like SelectByInput. A character hit directly must stand on a
		/// highlighted cell, while one reached through a cell hit is not checked against the
		/// highlights. Only living characters are returned.
		/// </summary>
		private BattleCharacter SelectCharacter()
		{
			var point = Camera.main.ScreenToWorldPoint(inputPosition);
			var ray = new Ray(point, Camera.main.transform.forward);
			var hit = Physics2D.GetRayIntersection(ray);
			if (hit.collider == null)
				return null;

			var character = hit.collider.GetComponent<BattleCharacter>();
			if (character != null)
			{
				if (!highlighted.Contains(character.Cell))
					return null;
			}
			else
			{
				var cell = hit.collider.GetComponent<BattlefieldCell>();
				if (cell != null)
					character = cell.BCharacter;
			}

			if (character == null || !character.IsAlive)
				return null;

			return character;
		}

		/// <summary>
		/// Looks in the player field first and falls back to the enemy field.
		/// </summary>
		public BattlefieldCell GetCell(Vector3 position)
		{
			BattlefieldCell cell = null;

			cell = PlayerField.GetCell(position);
			if (cell != null)
				return cell;

			cell = EnemyField.GetCell(position);
			return cell;
		}

		/// <summary>
		/// Applies the selection to every listed cell. None also empties the list, so
		/// HideSelectedCells both removes highlights and resets the set.
		/// </summary>
		public void HighlighteCells(TypeOfCellSelection state)
		{
			foreach (var cellScript in highlighted)
			{
				cellScript.Select(state);
			}

			if (state == TypeOfCellSelection.None)
				highlighted.Clear();
		}
		
		public void HideSelectedCells()
		{
			HighlighteCells(TypeOfCellSelection.None);
		}
		#endregion
	}
}
