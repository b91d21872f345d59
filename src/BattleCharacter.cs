/*
 * Represents one fighter in a battle: it keeps its own character record, adds equipment into it,
 * and rebuilds its stats (health, damage, attack, defense, crit, initiative and status flags) from
 * the activeModifiers lists whenever UpdateParameters runs. AddBuff is the entry point for
 * effects. It copies the buff, applies any immediate damage or healing, stores lasting effects and
 * then rebuilds the stats. StartOfTurn recharges spells and applies per-turn healing and damage
 * over time, takes a state snapshot, raises NewTurn and finally advances every buff. Init must run
 * before any stat or health access, because the CurrentHealth setter reads Health, which Init
 * assigns. The visual methods switch between Spine skeleton animations, Animator-driven death and
 * revive clips, and a separate death animation object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BAT.AI;
using UnityEngine;
using Spine.Unity;

namespace BAT {
	public delegate void BuffHandler<T1, T2, T3, T4>(T1 sender, T2 target, T3 spell, T4 eventArgs);

	/// <summary>
	/// Sorting a list of these uses CompareDescending, so living fighters with higher initiative
	/// come first. Returning to the pool only deactivates the GameObject.
	/// </summary>
	public class BattleCharacter : FieldElement, IComparable<BattleCharacter>, IPoolable {
		public SkillUpgrades Upgrades { get; set; }

		public event TypedEventHandler<BattleCharacter, BattleCharacter, int> DamageReceived;
		public event TypedEventHandler<BattleCharacter> Killed;
		public event TypedEventHandler<BattleCharacter> Dodge;
		public event TypedEventHandler<BattleCharacter> Miss;
		public event ValueChangedEventHandler<BattleCharacter, int> HealthChanged;
		public event TypedEventHandler<BattleCharacter> ParametersUpdated;
		public event TypedEventHandler<BattleCharacter, sBuff> BuffAdded;
		public event TypedEventHandler<BattleCharacter> NewTurn;
		public event TypedEventHandler<BattleCharacter, int> InitiativeChanged;

		/// <summary>
		/// Each recorded dodge takes 20% of the base chance off. For example, a base of 0.3 with
		/// DodgedTimes 2 gives 0.3 * 0.6 = 0.18, and the factor reaches zero at five dodges.
		/// </summary>
		public float DodgeChance {
			get {
				float dodgeChance = Defense.dodgeChance;
				dodgeChance = dodgeChance * (1 - 0.2f * DodgedTimes);
				return dodgeChance;
			}
		}

		/// <summary>
		/// Nothing in this class changes DodgedTimes, so callers set and reset the counter through
		/// this method.
		/// </summary>
		public void SetDodgedTimes(int value) {
			DodgedTimes = value;
		}

		public int DodgedTimes { get; private set; }

		/// <summary>
		/// Reads the cached specialSpell field rather than the SpecialSpell property, so this
		/// returns false until SpecialSpell has been read once and has cached a spell.
		/// </summary>
		public bool IsCanUseSpell() {
			return specialSpell != null && specialSpell.IsRecharged &&
			       !State.HasFlag(TypeOfStatusEffect.silence);
		}

		public sMagicItem AttackSpell { get; private set; }

		public Transform Head;
		public Transform Body;
		private BattlefieldCell cell;

		public BattlefieldCell Cell {
			get => cell;
			// Assigning the same cell again does nothing. Otherwise the old cell is kept so
			// OnCellChanged gets both ends of the move.
			set {
				if (cell == value) {
					return;
				}

				var prev = cell;
				cell = value;
				OnCellChanged(prev, cell);
			}
		}

		protected virtual void OnCellChanged(BattlefieldCell previous, BattlefieldCell current) {

		}

		public SpriteRenderer Shaddow;

		private CharacterView view;

		public CharacterView View {
			// The lookup is cached after the first success. If no component is found, null is not
			// cached and GetComponent runs again on the next access.
			get {
				if (view == null) {
					view = GetComponent<CharacterView>();
				}

				return view;
			}
		}


		public SkeletonAnimation DeathAnimation;
		
		private WhiteColorSetter whiteSetter;

		public WhiteColorSetter WhiteSetter {
			get {
				if (whiteSetter == null) {
					whiteSetter = GetComponentInChildren<WhiteColorSetter>(true);
				}

				return whiteSetter;
			}
		}

		/// <summary>
		/// Not cached: every access calls GetComponent on the skeleton object, and it yields null
		/// when there is no SkeletonAnimation.
		/// </summary>
		public Renderer Renderer {
			get {
				if (Animation == null) {
					return null;
				}

				return Animation.GetComponent<Renderer>();
			}
		}

		[SerializeField] private Animator animatorComp;

		/// <summary>
		/// The search includes inactive children, so an Animator on a disabled child object is
		/// still found.
		/// </summary>
		public Animator Animator {
			get {
				if (animatorComp == null) {
					animatorComp = GetComponentInChildren<Animator>(true);
				}

				return animatorComp;
			}
		}


		[SerializeField] private SkeletonAnimation skAnimation;

		public SkeletonAnimation Animation {
			get {
				if (skAnimation == null) {
					skAnimation = GetComponent<SkeletonAnimation>();
				}

				return skAnimation;
			}
		}

		[SerializeField] private BoxCollider2D charCollider;

		public BoxCollider2D CharCollider {
			get {
				if (charCollider == null) {
					charCollider = GetComponent<BoxCollider2D>();
				}

				return charCollider;
			}
		}

		public bool CanUse => true;

		private const string DEATHANIM = "deathAnim";

		/// <summary>
		/// Only fighters on the player's field play the Animator death clip, and
		/// OnEndDeathAnimation is handed to WhiteSetter as its callback. Fighters on other fields
		/// skip the clip and go straight to the end state.
		/// </summary>
		public void SetDeadState() {
			if (Field == GameManager.Instance.Mission.PlayerField) {
				WhiteSetter.DeathAnimationCallback = OnEndDeathAnimation;
				Animator.enabled = true;
				Animator.Play(DEATHANIM);
			}
			else
			{
				OnEndDeathAnimation();
			}
		}

		/// <summary>
		/// Looks for a death sound keyed by the view id for the current mission location plus
		/// "Death", and falls back to the view's own DeathSound. It then hides the body and shadow
		/// and shows the separate death animation. That renderer copies the body's sorting layer
		/// and order so it draws at the same depth.
		/// </summary>
		public void OnEndDeathAnimation()
		{
			var id = CharacterViewManager.Instance.GetViewId(this.DataId, MissionManager.Instance.SelectedMission.location);
			var clip = GameSoundManager.Instance.GetSFX(id + "Death");
			if (clip == null)
				clip = View.DeathSound;

			GameSoundManager.Instance.PlaySfx(clip, false);

			Shaddow.enabled = false;
			WhiteSetter.SetWhite(0f);
			Renderer.enabled = false;
			DeathAnimation.gameObject.SetActive(true);
			var deathRenderer = DeathAnimation.GetComponent<Renderer>();
			deathRenderer.enabled = true;
			deathRenderer.sortingLayerName = Renderer.sortingLayerName;
			deathRenderer.sortingOrder = Renderer.sortingOrder;
		}
		
		public void Hide() {
			gameObject.SetActive(false);
		}

		public void OnTeleportFinished() {
			CalculateShaddowColor();
			OnAlive();
		}

		/// <summary>
		/// The skeleton is disabled and its animation name cleared before the data asset is
		/// swapped. Initialize(true) then rebuilds it from the target's skeleton, so
		/// re-initialising does not request the old animation name on the new data. OnAlive turns
		/// everything back on and starts the idle loop.
		/// </summary>
		public void Transfromation(BattleCharacter target) {
			View.CopyView(target.View);
			Animation.enabled = false;
			Animation.AnimationName = string.Empty;
			Animation.skeletonDataAsset = target.Animation.skeletonDataAsset;
			Animation.enabled = true;
			Animation.Initialize(true);
			OnAlive();
		}

		/// <summary>
		/// Undoes OnEndDeathAnimation: the body renderer and skeleton come back on, the death
		/// object is hidden, and the idle loop starts with the shadow visible.
		/// </summary>
		public void OnAlive() {
			Renderer.enabled = true;
			Animation.enabled = true;
			DeathAnimation.gameObject.SetActive(false);
			gameObject.SetActive(true);
			SetIdleAnimation();
		}

		public void OnEmpty() {
			Renderer.enabled = false;
			DeathAnimation.gameObject.SetActive(false);
		}

		public void OnStartAttack(string animationName) {
			Shaddow.enabled = false;
			SetAnimation(animationName, false);
		}

		/// <summary>
		/// Once Spine has built its animation state, the clip is played on track 0 only if the
		/// skeleton has it. A missing clip falls back to the view's idle name through
		/// AnimationName. Before the state exists, only the name and loop flag are stored, so they
		/// take effect when the skeleton initialises.
		/// </summary>
		private void SetAnimation(string animName, bool isLoop) {
			if (Animation.state != null) {
				var spineAnimation = Animation.skeleton.Data.FindAnimation(animName);
				if (spineAnimation != null) {
					Animation.state.SetAnimation(0, animName, isLoop);
				}
				else {
					Animation.AnimationName = View.IdleAnim;
				}
			}
			else {
				Animation.AnimationName = animName;
				Animation.loop = isLoop;
			}
		}

		/// <summary>
		/// Called when an attack animation ends. A fighter that died during the exchange goes into
		/// the death sequence instead of back to idle.
		/// </summary>
		public void OnEndAttack() {
			if (IsAlive) {
				SetIdleAnimation();
			}
			else {
				SetDeadState();
			}
		}

		private void SetIdleAnimation() {
			Shaddow.enabled = true;
			SetAnimation(View.IdleAnim, true);
		}

		/// <summary>
		/// The hit clip loops, and the shadow stays hidden, until another call such as OnEndAttack
		/// replaces it.
		/// </summary>
		public void OnHit() {
			Shaddow.enabled = false;
			SetAnimation(View.HitAnim, true);
		}

		/// <summary>
		/// Changes no colour. It copies the body renderer's sorting layer and GameObject layer and
		/// places the shadow one sorting order below, so it draws under the body.
		/// </summary>
		private void CalculateShaddowColor() {
			Shaddow.sortingOrder = Renderer.sortingOrder - 1;
			Shaddow.sortingLayerName = Renderer.sortingLayerName;
			Shaddow.gameObject.layer = Renderer.gameObject.layer;
		}

		public void OnReturnToPool() {
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Snapshots used for turn-to-turn comparison. UpdatePreviousState rotates them, and
		/// OnParametersUpdated refreshes the current one.
		/// </summary>
		private CharacterState currentCharacterState;
		private CharacterState previousCharacterState;

		/// <summary>
		/// Created on first access if Init has not already built it.
		/// </summary>
		public CharacterState CurrentCharacterState {
			get {
				if (currentCharacterState == null) {
					currentCharacterState = new CharacterState();
					currentCharacterState.UpdateState(this);
				}

				return currentCharacterState;
			}
		}

		public CharacterState PreviousCharacterState {
			get {
				if (previousCharacterState == null) {
					previousCharacterState = new CharacterState();
					previousCharacterState.UpdateState(this);
				}

				return previousCharacterState;
			}
		}

		[SerializeField] protected sCharacter sData;
		private int initiative;

		/// <summary>
		/// Values are clamped to 0..100, so setting 130 stores 100. InitiativeChanged fires only
		/// when the clamped value differs. Init writes the field directly and so skips both the
		/// clamp and the event.
		/// </summary>
		public int Initiative {
			get { return initiative; }
			set {
				value = Mathf.Clamp(value, 0, 100);
				if (initiative == value) {
					return;
				}

				initiative = value;
				InitiativeChanged?.Invoke(this, initiative);
			}
		}

		public string InstanceId {
			get { return sData.InstanceId; }
		}

		public sOnKill GetOnKill() {
			return sData.onKill;
		}

		public string CharacterName {
			get { return sData.dataId; }
		}


		public string CharacterClass {
			get { return sData.charClass; }
		}

		public bool IsAlive => CurrentHealth > 0;

		private int currentHealth;

		public TypeOfAI AIType;

		/// <summary>
		/// The value is clamped to 0..Health.healthMax, and equal values return early. For example,
		/// with max 50 and current 10, subtracting 30 stores 0, raises HealthChanged(10, 0) and
		/// then OnKilled. A second write of 0 returns early, so Killed fires once per death.
		/// </summary>
		public int CurrentHealth {
			get { return currentHealth; }
			set {
				value = Mathf.Clamp(value, 0, Health.healthMax);
				if (currentHealth == value) {
					return;
				}

				int prevValue = currentHealth;
				currentHealth = value;

				OnCurrentHealthChanged(prevValue, currentHealth);
				if (currentHealth == 0) {
					OnKilled();
				}
			}
		}

		/// <summary>
		/// The division uses the buffed maximum, and the result is clamped to 0..1.
		/// </summary>
		public float NormalizedHealth {
			get { return Mathf.Clamp01((float)currentHealth / Health.healthMax); }
		}

		private int currentEnergy;

		/// <summary>
		/// Energy lives on the special spell. Without one, reads give 0 and writes are ignored.
		/// </summary>
		public int CurrentEnergy {
			get {
				if (SpecialSpell != null) {
					return SpecialSpell.CurrentEnergy;
				}

				return 0;
			}
			set {
				if (SpecialSpell != null) {
					SpecialSpell.CurrentEnergy = value;
				}
			}
		}

		public float NormalizedEnergy {
			get {
				if (SpecialSpell != null) {
					return SpecialSpell.NormalizedEnergy;
				}

				return 0;
			}
		}

		public sHealth Health { get; private set; }
		public sDamage Damage { get; private set; }
		public sCritical Critical { get; private set; }
		public sDefense Defense { get; private set; }
		public sAttackMod Attack { get; private set; }
		public AITemplate AiTemplate { get; private set; }

		private TypeOfStatusEffect state;

		public TypeOfStatusEffect State {
			get { return state; }
			set { state = value; }
		}

		public sActiveModifiers activeModifiers = new sActiveModifiers();

		/// <summary>
		/// A non-positive percent revives at 1 HP. Otherwise HP is the floor of the record's
		/// maximum (base plus equipment, not the buffed Health) times the percent, with at least 1.
		/// For example, 0.25 of 90 gives 22. The amount is added to current health, and then every
		/// modifier is cleared.
		/// </summary>
		public void Revive(float healthPercent) {
			int hp = 1;
			if (healthPercent > 0) {
				hp = Mathf.FloorToInt(sData.health.healthMax * healthPercent);
				hp = Mathf.Clamp(hp, 1, hp);
			}

			ModifyHealth(hp);

			RemoveAllEffects();
		}

		private const string REVIVEANIM = "reviveAnim";
		public const string DOT = "dot";
		public const string BUFFED = "buffed";
		public const string DEBUFFED = "debuffed";

		/// <summary>
		/// Body and idle loop are restored first, then the Animator plays the revive clip at the
		/// global animation speed. WhiteSetter receives OnReviveDisableDeath as the callback that
		/// hides the death object during that clip.
		/// </summary>
		public void StartReviveAnimation() {
			Renderer.enabled = true;
			Animation.enabled = true;

			SetIdleAnimation();

			WhiteSetter.ReviveAnimDisableDeathCallback = OnReviveDisableDeath;
			Animator.enabled = true;
			Animator.speed = TimeManager.Instance.AnimationSpeed;
			Animator.Play(REVIVEANIM);
		}

		/// <summary>
		/// Hides the death animation, plays the "revive" sound only if one is registered, and shows
		/// the shadow again.
		/// </summary>
		private void OnReviveDisableDeath() {
			DeathAnimation.gameObject.SetActive(false);

			var clip = GameSoundManager.Instance.GetSFX("revive");

			if (clip != null) {
				GameSoundManager.Instance.PlaySfx(clip, false);
			}
			
			Shaddow.enabled = true;
		}

		public void ModifyHealth(int amount) {
			CurrentHealth += amount;
		}

		private sMagicItem onHitSpell = new sMagicItem();

		public sMagicItem OnHitSpell {
			get { return onHitSpell; }
		}

		private sMagicItem onStrikeSpell = new sMagicItem();

		public sMagicItem OnStrikeSpell {
			get { return onStrikeSpell; }
		}

		/// <summary>
		/// The equipment stat blocks are added into the stored record, so every later recompute
		/// that starts from sData already includes gear. On-hit and on-strike effects are appended
		/// to the matching spells.
		/// </summary>
		private void AddEquipment(sEquipment equip) {
			sData.damage += equip.damage;
			sData.critical += equip.critical;
			sData.defense += equip.defense;
			sData.health += equip.health;
			sData.attack += equip.attack;
			sData.initiative += equip.initiative;
			onHitSpell.effects.AddRange(equip.onHit);
			onStrikeSpell.effects.AddRange(equip.onStrike);
		}

		/// <summary>
		/// Order matters here. Equipment is added before the stat properties are read from sData.
		/// Spawn effects enter the status list before UpdateParameters so their flags apply from
		/// the start. UpdateParameters computes Health before CurrentHealth is set to its maximum,
		/// and the state snapshots are taken last. spawnEffects is enumerated without a null check.
		/// </summary>
		public void Init(sCharacter data, List<sMagicEffect> appliedUpgrades, List<sEquipment> equipmentsData) {
			sData = SData.Copy(data);
			// Both spells are rebuilt here, which discards anything added to them before Init ran.
			onHitSpell = new sMagicItem() { dataId = sData.dataId + "_onHit" };
			onStrikeSpell = new sMagicItem() { dataId = sData.dataId + "_onStrike" };

			if (equipmentsData != null) {
				foreach (var equip in equipmentsData) {
					AddEquipment(equip);
				}
			}

			onHitSpell.Init();
			onStrikeSpell.Init();

			Health = sData.health;
			Damage = sData.damage;
			Critical = sData.critical;
			Defense = sData.defense;
			Attack = sData.attack;
			initiative = sData.initiative;

			var aiTemplate = AIManager.Instance.GetAbilities(sData.aiTemplate);

			if (aiTemplate != null) {
				AiTemplate = new AITemplate();
				AiTemplate.Init(aiTemplate, sData);
				if (appliedUpgrades != null) {
					AiTemplate.SetSpellUpgrades(appliedUpgrades);
				}
			}

			AttackSpell = SpellsManager.Instance.GetSpell(sData.attackSpell);
			if(appliedUpgrades != null)
				AttackSpell.AddUpgrade(appliedUpgrades);

			foreach (var spawnEffect in sData.spawnEffects) {
				var buff = new sStatusEffect();
				buff.effectName = spawnEffect.effectName;
				buff.durationTurns = spawnEffect.turns;
				activeModifiers.statusEffects.Add(buff);
			}

			UpdateParameters();
			CurrentHealth = Health.healthMax;
			InitStates();
		}

		private void InitStates() {
			previousCharacterState = new CharacterState();
			previousCharacterState.UpdateState(this);
			currentCharacterState = new CharacterState();
			currentCharacterState.UpdateState(this);
		}

		private void InitSpell(sMagicItem spell, List<sMagicEffect> appliedUpgrades) {
			spell.AddMagicParts(appliedUpgrades);
		}



		/// <summary>
		/// Builds a save record with id, a copy of the active modifiers, and current health and
		/// energy.
		/// </summary>
		public sCharacterProgress GetProgress() {
			return new sCharacterProgress()
			{
				characterId = sData.dataId,
				activteModifiers = SData.Copy(activeModifiers),
				currentHealth = CurrentHealth,
				currentEnergy = CurrentEnergy
			};
		}

		private sMagicItem specialSpell;

		/// <summary>
		/// Resolved lazily from the AI template and then cached; a fighter without a template has
		/// none. A null result is not cached, so it is looked up again next time.
		/// </summary>
		public sMagicItem SpecialSpell {
			get {
				if (specialSpell != null) {
					return specialSpell;
				}

				var spell = AiTemplate?.GetSpell();
				if (spell == null) {
					return null;
				}

				specialSpell = spell.Spell;
				return specialSpell;
			}
		}
		

		/// <summary>
		/// Returns null when there is no AI template or while silence is in the status flags.
		/// Otherwise the template chooses the spell.
		/// </summary>
		public AISpell MakeAIChoice(CombatManager manager) {
			if (AiTemplate == null) {
				return null;
			}

			if (State.HasFlag(TypeOfStatusEffect.silence)) {
				return null;
			}

			return AiTemplate.MakeAIChoice(this, manager);
		}

		public sCharacter GetSData() {
			return sData;
		}

		/// <summary>
		/// Gives an empty string before Init has stored a record.
		/// </summary>
		public string DataId {
			get {
				if (sData == null) {
					return string.Empty;
				}

				return sData.dataId;
			}
		}


		private bool isNewTurn;

		/// <summary>
		/// Dead fighters skip the whole turn. isNewTurn is true only around this UpdateParameters
		/// call, so UpdateHealth applies per-turn healing and damage over time once per turn and
		/// not on recomputes triggered by AddBuff. MakeTurn runs last, after the snapshot and
		/// NewTurn. Buffs whose IsAlive becomes false are then dropped at the next
		/// UpdateParameters.
		/// </summary>
		public void StartOfTurn() {
			if (!IsAlive) {
				return;
			}

			if (AiTemplate != null) {
				AiTemplate.Recharge(1);
			}

			AttackSpell.OnTurnRecharge(1);
			isNewTurn = true;
			UpdateParameters();
			isNewTurn = false;
			OnNewTurn();
			MakeTurn();
		}

		/// <summary>
		/// Expired modifiers are removed first. UpdateEffects runs before the stat updates because
		/// UpdateInitiative reads the firstStrike flag from State. OnParametersUpdated runs last so
		/// the snapshot sees the final values.
		/// </summary>
		public void UpdateParameters() {
			RemoveOldModifiers();
			UpdateEffects();
			UpdateHealth();
			UpdateDamage();
			UpdateAttack();
			UpdateDefense();
			UpdateCrit();
			UpdateInitiative();
			OnParametersUpdated();
		}

		/// <summary>
		/// The old current snapshot becomes the previous one, and a fresh snapshot of the present
		/// values replaces it.
		/// </summary>
		public void UpdatePreviousState() {
			previousCharacterState = currentCharacterState;
			currentCharacterState = new CharacterState();
			currentCharacterState.UpdateState(this);
		}

		protected virtual void OnNewTurn() {
			UpdatePreviousState();
			NewTurn?.Invoke(this);
		}

		private void OnParametersUpdated() {
			CurrentCharacterState.UpdateState(this);
			ParametersUpdated?.Invoke(this);
		}

		/// <summary>
		/// Checks every modifier list except spellDamages, without filtering out expired or delayed
		/// entries. Any single match in the requested direction is enough.
		/// </summary>
		private bool IsBuffedDebuffed(bool isPositive) {
			if (activeModifiers.criticalBuffs.Any(x => x.IsPositive() == isPositive)) {
				return true;
			}

			if (activeModifiers.damageBuffs.Any(x => x.IsPositive() == isPositive)) {
				return true;
			}

			if (activeModifiers.defenseBuffs.Any(x => x.IsPositive() == isPositive)) {
				return true;
			}

			if (activeModifiers.healthBuffs.Any(x => x.IsPositive() == isPositive)) {
				return true;
			}

			if (activeModifiers.initiativeBuffs.Any(x => x.IsPositive() == isPositive)) {
				return true;
			}

			if (activeModifiers.attackBuffs.Any(x => x.IsPositive() == isPositive)) {
				return true;
			}

			if (activeModifiers.statusEffects.Any(x => x.IsPositive() == isPositive)) {
				return true;
			}

			return false;
		}

		public bool IsBuffed() {
			return IsBuffedDebuffed(true);
		}

		public bool IsDebuffed() {
			return IsBuffedDebuffed(false);
		}

		/// <summary>
		/// Starts from the buffed defense points and applies each active multiplier. For example,
		/// 40 points with a break modifier of 0.5 gives 20. The result is clamped to 0..MaxDefence
		/// and rounded up.
		/// </summary>
		public int GetResultDefense() {
			var defense = (float)Defense.defensePoints;

			if (State.HasFlag(TypeOfStatusEffect.breakDefense)) {
				defense *= GameConstsManager.Instance.BreakDefenceModifier;
			}

			if (State.HasFlag(TypeOfStatusEffect.enraged)) {
				defense *= GameConstsManager.Instance.EnragedDefenseModifier;
			}

			defense = Mathf.Clamp(defense, 0, GameConstsManager.Instance.MaxDefence);

			return Mathf.CeilToInt(defense);
		}

		public void AddBuff<T>(T buff, CharacterAttackResult result, BattleCharacter dealer, sAttackMod attack) where T : sBuff {
			// The buff is copied, so duration and damage edits below never touch the caller's
			// instance.
			T buffInstance = SData.Copy(buff);
			var buffName = buffInstance.effectId;
			var typeOfBuff = TypeOfBuff.none;
			if (buffInstance is sSpellDamage) {
				var spellDamage = buffInstance as sSpellDamage;
				// The first tick hits now, so one turn is used up at once. For example, a 3-turn
				// effect deals damage here and is stored with 2 turns left.
				spellDamage.durationTurns--;

				// The integer overload of Random.Range excludes the maximum, so the roll lies from
				// minDmg to maxDmg - 1.
				var dmg = UnityEngine.Random.Range(spellDamage.minDmg, spellDamage.maxDmg);
				var def = Defense.defensePoints;

				if (State.HasFlag(TypeOfStatusEffect.marked)) {
					var mod = GameConstsManager.Instance.MarkedDamageModifier;
					// The stored range is scaled as well as this hit, so later ticks from
					// UpdateHealth keep the bonus.
					dmg = Mathf.CeilToInt(dmg * mod);
					spellDamage.minDmg = Mathf.CeilToInt(spellDamage.minDmg * mod);
					spellDamage.maxDmg = Mathf.CeilToInt(spellDamage.maxDmg * mod);
				}

				if (State.HasFlag(TypeOfStatusEffect.breakDefense)) {
					def = Mathf.CeilToInt(def * GameConstsManager.Instance.BreakDefenceModifier);
				}

				if (State.HasFlag(TypeOfStatusEffect.enraged)) {
					def = Mathf.CeilToInt(def * GameConstsManager.Instance.EnragedDefenseModifier);
				}

				var defense = Mathf.Clamp(def, 0, GameConstsManager.Instance.MaxDefence);

				// The ApCoef share ignores defense, and the rest is reduced by defense percent.
				// For example, dmg 20, ApCoef 0.25 and defense 40 give 5 + 20 * 0.75 * 60 / 100 =
				// 14. A result that rounds to 0 becomes 1.
				float apCoeff = ((buff as sSpellDamage).ApCoef);
				float physical_damage = dmg * apCoeff;
				float magic_damage = dmg * (1f - apCoeff) * (100 - defense) / 100f;
				int amount = Mathf.RoundToInt(magic_damage + physical_damage);
				if (amount == 0) {
					amount = 1;
				}

				// DeltaHealth accumulates only the health actually lost, while FullDamage counts
				// the whole roll. For example, 5 HP left and 14 damage add -5 and 14.
				var prevHealth = CurrentHealth;

				CurrentHealth -= amount;
				result.ResultHealh = CurrentHealth;
				result.DeltaHealth += CurrentHealth - prevHealth;
				result.FullDamage += amount;

				// The stun roll happens only when a dealer is given, and it uses the passed
				// attack's stunChance.
				if (dealer != null) {
					var chance = UnityEngine.Random.value;
					var stunChance = attack.stunChance;
					if (chance < stunChance) {
						Stun(this, result);
					}
				}

				// Effects with no turns left after the immediate tick are not stored.
				if (spellDamage.durationTurns > 0) {
					typeOfBuff = TypeOfBuff.dot;
					activeModifiers.spellDamages.Add(spellDamage);
				}
				else {
					typeOfBuff = TypeOfBuff.none;
				}
			}
			else if (buffInstance is sHealthBuff) {
				var healthBuff = buffInstance as sHealthBuff;
				// As with damage, one turn is spent on the immediate heal and only the remainder
				// is stored.
				healthBuff.durationTurns--;
				if (healthBuff.durationTurns > 0) {
					typeOfBuff = TypeOfBuff.health;
					activeModifiers.healthBuffs.Add(healthBuff);
				}
				else {
					typeOfBuff = TypeOfBuff.none;
				}

				// Heals a fraction of the buffed maximum, randomised by plus or minus the
				// deviation and made non-negative. For example, max 80, coeff 0.25 and roll 0.1
				// give ceil(80 * 0.275) = 22.
				var healingHealth = Health.healthMax;
				var chance = UnityEngine.Random.Range(-healthBuff.deviation, healthBuff.deviation);
				float restoringValue = healthBuff.healingCoeff * (1f + chance);
				restoringValue = Mathf.Abs(restoringValue);
				healingHealth = Mathf.CeilToInt(healingHealth * restoringValue);

				var prevHealth = CurrentHealth;

				CurrentHealth += healingHealth;
				// Assigned rather than added, unlike the damage branch.
				result.DeltaHealth = CurrentHealth - prevHealth;
			}
			else if (buffInstance is sDamageBuff) {
				var buffDamage = buffInstance as sDamageBuff;
				activeModifiers.damageBuffs.Add(buffDamage);
				typeOfBuff = TypeOfBuff.damage;
			}
			else if (buffInstance is sDefenseBuff) {
				var defenseBuff = buffInstance as sDefenseBuff;
				activeModifiers.defenseBuffs.Add(defenseBuff);
				typeOfBuff = TypeOfBuff.defense;
			}
			else if (buffInstance is sCriticalBuff) {
				var critBuff = buffInstance as sCriticalBuff;
				typeOfBuff = TypeOfBuff.critical;
				activeModifiers.criticalBuffs.Add(critBuff);
			}
			else if (buffInstance is sInitiativeBuff) {
				typeOfBuff = TypeOfBuff.initiative;
				var initBuff = buffInstance as sInitiativeBuff;
				activeModifiers.initiativeBuffs.Add(initBuff);
			}
			else if (buffInstance is sAttackBuff) {
				typeOfBuff = TypeOfBuff.attack;
				var attackBuff = buffInstance as sAttackBuff;
				activeModifiers.attackBuffs.Add(attackBuff);
			}
			else if (buffInstance is sStatusEffect) {
				typeOfBuff = TypeOfBuff.statusEffect;
				var statusEffect = buffInstance as sStatusEffect;
				var stateResult = statusEffect.effectName.ParseToEnum<TypeOfStatusEffect>();
				buffName = statusEffect.effectName;
				switch (stateResult) {
					case TypeOfStatusEffect.Nothing:
						break;
					case TypeOfStatusEffect.taunt:
						break;
					case TypeOfStatusEffect.riposte:
						break;
					case TypeOfStatusEffect.divine:
						break;
					case TypeOfStatusEffect.defended:
						break;
					case TypeOfStatusEffect.defender:
						break;
					case TypeOfStatusEffect.firstStrike:
						break;
					case TypeOfStatusEffect.enraged:
						break;
					case TypeOfStatusEffect.doubleStrike:
						break;
					case TypeOfStatusEffect.marked:
						break;
					case TypeOfStatusEffect.silence:
						RemoveAllEffects();
						break;
					case TypeOfStatusEffect.breakDefense:
						break;
					case TypeOfStatusEffect.weakness:
						break;
					case TypeOfStatusEffect.blinded:
						break;
					case TypeOfStatusEffect.stunned:
						break;
					case TypeOfStatusEffect.purge:
						RemoveNegativeEffects();
						statusEffect.durationTurns = 1;
						break;
				}

				buffName = statusEffect.effectName;
				activeModifiers.statusEffects.Add(statusEffect);
			}
			else {
				Debug.LogError("Missed Type: " + typeof(T).Name);
				return;
			}

			// Positivity is taken from the original buff, and the stored copy is what goes into
			// the result. The recompute runs with isNewTurn false, so no extra damage-over-time or
			// healing tick is added here.
			result.ResultHealh = CurrentHealth;
			if (result != null && buffName != null) {
				result.AddBuff(buffInstance, typeOfBuff, buff.IsPositive());
			}

			UpdateParameters();
			OnBuffAdded(buffInstance);
		}

		/// <summary>
		/// Replaces the whole modifier set but refreshes only the status flags. Damage, defense and
		/// the other stats keep their values until the next UpdateParameters.
		/// </summary>
		private void RemoveAllEffects() {
			activeModifiers = new sActiveModifiers();
			UpdateEffects();
		}

		/// <summary>
		/// Walks each list backwards so RemoveAt does not shift unvisited items. It does not
		/// refresh flags itself; in AddBuff the following UpdateParameters does that.
		/// </summary>
		public void RemoveNegativeEffects() {
			for (int i = activeModifiers.statusEffects.Count - 1; i >= 0; i--) {
				var modifier = activeModifiers.statusEffects[i];
				if (!modifier.IsPositive()) {
					activeModifiers.statusEffects.RemoveAt(i);
				}
			}
			for (int i = activeModifiers.criticalBuffs.Count - 1; i >= 0; i--) {
				var modifier = activeModifiers.criticalBuffs[i];
				if (!modifier.IsPositive()) {
					activeModifiers.criticalBuffs.RemoveAt(i);
				}
			}
			for (int i = activeModifiers.damageBuffs.Count - 1; i >= 0; i--) {
				var modifier = activeModifiers.damageBuffs[i];
				if (!modifier.IsPositive()) {
					activeModifiers.damageBuffs.RemoveAt(i);
				}
			}
			for (int i = activeModifiers.defenseBuffs.Count - 1; i >= 0; i--) {
				var modifier = activeModifiers.defenseBuffs[i];
				if (!modifier.IsPositive()) {
					activeModifiers.defenseBuffs.RemoveAt(i);
				}
			}
			for (int i = activeModifiers.healthBuffs.Count - 1; i >= 0; i--) {
				var modifier = activeModifiers.healthBuffs[i];
				if (!modifier.IsPositive()) {
					activeModifiers.healthBuffs.RemoveAt(i);
				}
			}
			for (int i = activeModifiers.initiativeBuffs.Count - 1; i >= 0; i--) {
				var modifier = activeModifiers.initiativeBuffs[i];
				if (!modifier.IsPositive()) {
					activeModifiers.initiativeBuffs.RemoveAt(i);
				}
			}
			for (int i = activeModifiers.spellDamages.Count - 1; i >= 0; i--) {
				var modifier = activeModifiers.spellDamages[i];
				if (!modifier.IsPositive()) {
					activeModifiers.spellDamages.RemoveAt(i);
				}
			}
			for (int i = activeModifiers.attackBuffs.Count - 1; i >= 0; i--) {
				var modifier = activeModifiers.attackBuffs[i];
				if (!modifier.IsPositive()) {
					activeModifiers.attackBuffs.RemoveAt(i);
				}
			}
		}

		private void OnBuffAdded<T>(T buff) where T : sBuff {
			BuffAdded?.Invoke(this, buff);
		}

		/// <summary>
		/// Adds the stun straight to the status list without a recompute, so the stunned flag
		/// appears at the next UpdateParameters, which AddBuff runs after the stun roll. The result
		/// records it as a negative effect.
		/// </summary>
		public static void Stun(BattleCharacter character, CharacterAttackResult result) {
			var stunEffect = new sStatusEffect()
			{
				effectName = TypeOfStatusEffect.stunned.ToString(),
				durationTurns = GameConstsManager.Instance.StunTurns
			};

			character.activeModifiers.statusEffects.Add(stunEffect);

			result.AddBuff(stunEffect, TypeOfBuff.statusEffect, false);
		}

		/// <summary>
		/// Advances every modifier list by one turn. Removal happens separately in
		/// RemoveOldModifiers.
		/// </summary>
		private void MakeTurn() {
			BuffsMakeTurn(activeModifiers.spellDamages);
			BuffsMakeTurn(activeModifiers.criticalBuffs);
			BuffsMakeTurn(activeModifiers.damageBuffs);
			BuffsMakeTurn(activeModifiers.defenseBuffs);
			BuffsMakeTurn(activeModifiers.healthBuffs);
			BuffsMakeTurn(activeModifiers.initiativeBuffs);
			BuffsMakeTurn(activeModifiers.statusEffects);
			BuffsMakeTurn(activeModifiers.attackBuffs);
		}

		private void BuffsMakeTurn<T>(List<T> buffs) where T : sBuff {
			foreach (var buff in buffs) {
				buff.MakeTurn();
			}
		}

		private void RemoveOldModifiers() {
			RemoveOldBuffs(activeModifiers.spellDamages);
			RemoveOldBuffs(activeModifiers.criticalBuffs);
			RemoveOldBuffs(activeModifiers.damageBuffs);
			RemoveOldBuffs(activeModifiers.defenseBuffs);
			RemoveOldBuffs(activeModifiers.healthBuffs);
			RemoveOldBuffs(activeModifiers.initiativeBuffs);
			RemoveOldBuffs(activeModifiers.statusEffects);
			RemoveOldBuffs(activeModifiers.attackBuffs);
		}

		/// <summary>
		/// Backward iteration keeps indices valid while expired buffs are removed.
		/// </summary>
		private void RemoveOldBuffs<T>(List<T> buffs) where T : sBuff {
			for (int i = buffs.Count - 1; i >= 0; i--) {
				if (!buffs[i].IsAlive()) {
					buffs.RemoveAt(i);
				}
			}
		}

		private void OnMiss() {
			Miss?.Invoke(this);
		}

		private void OnDodge() {
			Dodge?.Invoke(this);
		}

		private void OnCurrentHealthChanged(int prevValue, int newValue) {
			HealthChanged?.Invoke(this, prevValue, newValue);
		}

		/// <summary>
		/// Removes only the first divine effect and leaves State unchanged. RemoveDivineShield
		/// removes all of them and refreshes the flags.
		/// </summary>
		private void OnDivineShield() {
			var statusAsStr = TypeOfStatusEffect.divine.ToString();
			var barrier = activeModifiers.statusEffects.FirstOrDefault(x => x.effectName == statusAsStr);
			if (barrier != null) {
				activeModifiers.statusEffects.Remove(barrier);
			}
		}

		public void RemoveDivineShield() {
			var divineStr = TypeOfStatusEffect.divine.ToString();
			var list = new List<sStatusEffect>();
			foreach (var item in activeModifiers.statusEffects) {
				if (item.effectName == divineStr) {
					continue;
				}

				list.Add(item);
			}

			activeModifiers.statusEffects.Clear();
			activeModifiers.statusEffects.AddRange(list);
			UpdateEffects();
		}

		protected virtual void OnDamageReceived(BattleCharacter dealer, int amount) {
			DamageReceived?.Invoke(this, dealer, amount);
		}

		/// <summary>
		/// Only the status list is cleared before Killed is raised. Other buffs and the State flags
		/// stay until the next recompute.
		/// </summary>
		protected virtual void OnKilled() {
			activeModifiers.statusEffects = new List<sStatusEffect>();
			Killed?.Invoke(this);
		}

		/// <summary>
		/// Builds State as the union of flags from effects that are alive and have a delay of
		/// exactly 0. Names that fail to parse add nothing.
		/// </summary>
		private void UpdateEffects() {
			TypeOfStatusEffect flags = TypeOfStatusEffect.Nothing;
			foreach (var item in activeModifiers.statusEffects) {
				if (!item.IsAlive() || item.delay != 0) {
					continue;
				}

				if (item.effectName.TryParseToEnum(out TypeOfStatusEffect result, true)) {
					flags |= result;
				}
			}
			State = flags;
		}


		/// <summary>
		/// Each health buff's healthMax acts as a multiplier. Summing them and adding 1 - count
		/// gives 1 + sum(m - 1); for example, 1.2 and 0.9 give 1.1, so a base max of 100 becomes
		/// 110. Healing coefficients and damage-over-time are rolled on every call but change
		/// health only when isNewTurn is set.
		/// </summary>
		private void UpdateHealth() {
			var hp = new sHealth();
			var fixedDamage = 0;
			float healthPercent = 0f;
			var percentHealing = 0f;
			var anyPercentHealingCount = 0;
			foreach (var item in activeModifiers.healthBuffs) {
				if (item.durationTurns <= 0 || item.delay > 0) {
					continue;
				}

				if (Math.Abs(item.healthMax) > 0.001f) {
					healthPercent += item.healthMax;
					anyPercentHealingCount++;
				}
				if (Math.Abs(item.healingCoeff) > 0.0001f) {
					var chance = UnityEngine.Random.Range(-item.deviation, item.deviation);
					percentHealing += item.healingCoeff * (1f + chance);
				}
			}
			healthPercent += 1 - anyPercentHealingCount;

			// Per-turn healing is based on the record's maximum, while AddBuff's immediate heal
			// uses the buffed Health maximum.
			int healthNonPercentHealing = Mathf.CeilToInt(sData.health.healthMax * percentHealing);

			foreach (var item in activeModifiers.spellDamages) {
				if (item.delay <= 0 && item.durationTurns > 0) {

					fixedDamage += UnityEngine.Random.Range(item.minDmg, item.maxDmg);
				}
			}

			hp.healthMax = Mathf.CeilToInt(sData.health.healthMax * healthPercent);
			// A combined multiplier at or below zero would give a maximum under 1, so it is raised
			// to 1.
			if (hp.healthMax < 1)
				hp.healthMax = 1;


			float multiplier = 1f;
			if (Health.healthMax != 0) {
				// The ratio is new max over old max. For example, old max 100, new max 200 and
				// current 80 give 80 * 2 = 160.
				multiplier = (float)hp.healthMax / Health.healthMax;
			}
			Health = hp;

			// Rounding up keeps the health ratio. On a new turn the heal and damage are added
			// after scaling; for example, 50 + 10 - 15 = 45, which the setter then clamps to the
			// new maximum.
			int newCurrentHealth = Mathf.CeilToInt(CurrentHealth * multiplier);
			if (isNewTurn) {
				newCurrentHealth += healthNonPercentHealing - fixedDamage;
			}

			CurrentHealth = newCurrentHealth;
		}

		/// <summary>
		/// Buffed defense is the record's values plus the sum of every live, non-delayed defense
		/// buff.
		/// </summary>
		private void UpdateDefense() {
			var defense = new sDefense();
			defense += sData.defense;
			foreach (var item in activeModifiers.defenseBuffs) {
				if (!item.IsAlive() || item.delay > 0) {
					continue;
				}

				defense.defensePoints += item.defensePoints;
				defense.blindResist += item.blindResist;
				defense.dodgeChance += item.dodgeChance;
				defense.resist += item.resist;
			}

			Defense = defense;
		}

		/// <summary>
		/// Damage modifiers multiply, and zero values are ignored. For example, 1.5 and 0.8 give
		/// 1.2, turning a 5..10 range into 6..12. Both bounds have a floor of 1.
		/// </summary>
		private void UpdateDamage() {
			var damage = new sDamage();
			damage += sData.damage;
			float multOfModifiers = 1f;
			foreach (var item in activeModifiers.damageBuffs) {
				if (!item.IsAlive() || item.delay > 0) {
					continue;
				}

				if (Math.Abs(item.damageModifier) > 0.00001f) {
					multOfModifiers *= item.damageModifier;
				}
			}

			damage.maxDmg = Mathf.CeilToInt(damage.maxDmg * multOfModifiers);
			damage.minDmg = Mathf.CeilToInt(damage.minDmg * multOfModifiers);
			if (damage.minDmg < 1)
				damage.minDmg = 1;
			if (damage.maxDmg < 1)
				damage.maxDmg = 1;
			Damage = damage;
		}

		/// <summary>
		/// Additive like defense, but liveness is judged by durationTurns instead of IsAlive.
		/// </summary>
		private void UpdateCrit() {
			var critical = new sCritical();
			critical += sData.critical;
			foreach (var item in activeModifiers.criticalBuffs) {
				if (item.durationTurns <= 0 || item.delay > 0) {
					continue;
				}

				critical.critHitChance += item.critHitChance;
				critical.critHitDamage += item.critHitDamage;
			}

			Critical = critical;
		}

		/// <summary>
		/// Each live attack buff is added whole through the + operator, and delay is not checked.
		/// </summary>
		private void UpdateAttack() {
			var attack = new sAttackMod();
			attack += sData.attack;
			foreach (var item in activeModifiers.attackBuffs) {
				if (!item.IsAlive()) {
					continue;
				}
				attack += item;
			}
			Attack = attack;
		}

		/// <summary>
		/// Base initiative plus live buffs, plus the fixed first-strike bonus when that flag is set
		/// in State. The property setter then clamps the total and raises InitiativeChanged.
		/// </summary>
		private void UpdateInitiative() {
			int initiative = sData.initiative;
			foreach (var item in activeModifiers.initiativeBuffs) {
				if (item.durationTurns <= 0 || item.delay > 0) {
					continue;
				}

				initiative += item.initiativePoints;
			}
			if (State.HasFlag(TypeOfStatusEffect.firstStrike)) {
				initiative += GameConstsManager.Instance.FirstStrikeInitiative.initiativePoints;
			}
			Initiative = initiative;
		}


		public int CompareTo(BattleCharacter other) {
			return CompareDescending(this, other);
		}

		/// <summary>
		/// Nulls sort last, then dead fighters after living ones, then higher initiative first. For
		/// example, initiatives 70 and 40 give 40 - 70 = -30, so the 70 fighter comes first. Two
		/// dead fighters compare equal.
		/// </summary>
		public static int CompareDescending(BattleCharacter character1, BattleCharacter character2) {
			if (character1 == null) {
				return character2 == null ? 0 : 1;
			}

			if (character2 == null) {
				return -1;
			}

			if (!character1.IsAlive) {
				return character2.IsAlive ? 1 : 0;
			}

			if (!character2.IsAlive) {
				return character1.IsAlive ? -1 : 0;
			}

			return character2.Initiative - character1.Initiative;
		}
	}
}
