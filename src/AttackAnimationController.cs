/*
 * Plays a battle attack and its hit, text and return effects. Animate picks a sound, places the
 * attacker and targets on placers and starts an animator state. SetCharactersToAnimation,
 * InitializeHit and UnsetCharactersFromAnimation then move characters into the scene, play pooled
 * hit effects and texts, and start the return to cells. Update runs three timers each frame, for
 * text fade, return move and white blinking, all scaled by TimeManager's AnimationSpeed. When the
 * return move ends, OnAttackAnimationFinished restores the characters and calls the callback that
 * Animate stored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;

namespace BAT
{
    public class AttackAnimationController : Singleton<AttackAnimationController>
    {
        [Header("Attack Animation Settings")]
        public float ReturnToCellsDuration = 0.5f;

        [Header("Affection Text Settings")]
        public float ShowTextDuration = 1;
        public Color MissColor = Color.gray;
        public Color HealColor = Color.green;
        public Color DamageColor = Color.red;

        /// <summary>
        /// Set by Animate and invoked at the end of OnAttackAnimationFinished, once the return move
        /// has completed.
        /// </summary>
        private Action attackAnimationCallback;

        [Header("Referenced Objects")]
        public Animator Animator;
        /// <summary>
        /// Pool reused by index in InitializeHit; it grows only when an attack has more targets
        /// than entries and never shrinks, surplus entries are just deactivated.
        /// </summary>
        List<HitAnimationController> hitAnimations = new List<HitAnimationController>();
        /// <summary>
        /// Pool shared by SetAffectionText and AnimateDot; UpdateEffectText moves, fades and hides
        /// every entry together on one timer.
        /// </summary>
        List<AffectionText> effectTexts = new List<AffectionText>();
        public GameObject BattleIndicators;
        public AffectionText EffectTextPrefab;
        public HitAnimationController HitAnimationPrefab;
        /// <summary>
        /// Gathered in Awake including inactive children; SetAnimationName looks placers up by
        /// Order with First, which throws if no placer has the order asked for.
        /// </summary>
        private CharacterPlacer[] placers;

        private CharacterView mainCharacterView;
        private TotalAttackResult attackResult;

        /// <summary>
        /// True from Animate until OnAttackAnimationFinished has restored the characters.
        /// </summary>
        public bool IsPlaying { get; private set; }
        protected BattleCharacter mainCharacter
        {
            get
            {
                return Singleton<CombatManager>.Instance.CurrentCharacter;
            }
        }
        protected CombatManager combatManager
        {
            get
            {
                return Singleton<CombatManager>.Instance;
            }
        }

        /// <summary>
        /// BuffData, DebuffData and HealData are fallback hit skeletons for special attacks whose
        /// view has no SpecialHit.
        /// </summary>
        public SkeletonDataAsset BuffData;
        public SkeletonDataAsset DebuffData;
        public SkeletonDataAsset HealData;

        /// <summary>
        /// The three Characters/Scale curves drive the return move, and the three Text curves drive
        /// the floating texts; all are sampled over progress from 0 to 1.
        /// </summary>
        public AnimationCurve CharactersXCurve;
        public AnimationCurve CharactersYCurve;
        public AnimationCurve ScaleCurve;
        public AnimationCurve TextPosY;
        public AnimationCurve TextScale;
        public AnimationCurve TextAlpha;
        public Transform StatusEffectsRoot;

        /// <summary>
        /// Start time of the return move, set in UnsetCharactersFromAnimation.
        /// </summary>
        private float time;
        private float effectTextStartTime;
        private bool isEffectTextStarted = false;
        /// <summary>
        /// Enables UpdateMoving; set by UnsetCharactersFromAnimation and cleared by Animate and
        /// OnAttackAnimationFinished.
        /// </summary>
        private bool IsMoving = false;
        /// <summary>
        /// Font size for crit text, 1.2 times the prefab's size, so a prefab size of 30 gives 36.
        /// </summary>
        private float critFontSize;
        /// <summary>
        /// Values are Animator state names passed to Animator.Play; PlayerONE and EnemyONE hold the
        /// PLUS_ONE state names.
        /// </summary>
        public const string PlayerONE = "PlayerPLUS_ONE";
        public const string PlayerPLUS_ONE_V = "PlayerPLUS_ONE_V";
        public const string PlayerPLUS_ONE_H = "PlayerPLUS_ONE_H";
        public const string PlayerPLUS_FOUR = "PlayerPLUS_FOUR";

        public const string PlayerVS_ONE = "PlayerVS_ONE";
        public const string PlayerVS_TWO_V = "PlayerVS_TWO_V";
        public const string PlayerVS_TWO_H = "PlayerVS_TWO_H";
        public const string PlayerVS_FOUR = "PlayerVS_FOUR";

        public const string EnemyONE = "EnemyPLUS_ONE";
        public const string EnemyPLUS_ONE_V = "EnemyPLUS_ONE_V";
        public const string EnemyPLUS_ONE_H = "EnemyPLUS_ONE_H";
        public const string EnemyPLUS_FOUR = "EnemyPLUS_FOUR";

        public const string EnemyVS_ONE = "EnemyVS_ONE";
        public const string EnemyVS_TWO_V = "EnemyVS_TWO_V";
        public const string EnemyVS_TWO_H = "EnemyVS_TWO_H";
        public const string EnemyVS_FOUR = "EnemyVS_FOUR";
        private string animationName = null;

        /// <summary>
        /// Texts made by CreateAffectionText outside the pool; they are not animated by
        /// UpdateEffectText and are destroyed in OnAttackAnimationFinished.
        /// </summary>
        private List<AffectionText> tapEffectTexts = new List<AffectionText>();

        public AnimationCurve BlinkingCurve;
        /// <summary>
        /// True when the attack aims at the attacker's own side or has no target. It turns off
        /// blinking in UpdateHit and selects the placer order mapping.
        /// </summary>
        private bool isPositive = false;
        public float Scale = 1;
        /// <summary>
        /// Blink length in seconds at speed 1; UpdateHit divides it by AnimationSpeed.
        /// </summary>
        public float BlinkingTime = 1.2f;
        public bool isBassistMainAttack;

        protected override void Awake()
        {
            base.Awake();

            Animator = GetComponent<Animator>();
            Animator.fireEvents = true;
            placers = GetComponentsInChildren<CharacterPlacer>(true);
            // Read from the prefab's text component, which Awake expects to be assigned.
            critFontSize = EffectTextPrefab.Cached2.fontSize * 1.2f;

            // Removes a BlurOptimized component from the main camera if one is attached.
            var blur = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
            if (blur != null)
            {
                Destroy(blur);
            }
        }

        public AudioClip clip;
        /// <summary>
        /// Stores the finish callback and result, plays the attack sound, assigns placers and
        /// starts the animator state; the view and result stored here are read by every later step
        /// of the attack.
        /// </summary>
        public void Animate(TotalAttackResult result, Action finishCallback)
        {
            attackAnimationCallback = finishCallback;
            attackResult = result;

            var playerField = Singleton<CombatManager>.Instance.PlayerField;
            var enemyField = Singleton<CombatManager>.Instance.EnemyField;

            mainCharacterView = mainCharacter.View;
            // The view id depends on both the character's data id and the selected mission's
            // location.
            var viewId = Singleton<CharacterViewManager>.Instance.GetViewId(mainCharacter.DataId, Singleton<MissionManager>.Instance.SelectedMission.location);
            var attackPostfix = attackResult.AttackType == GameActionType.MainAttack ? "Attack" : "Special";
            // The key is the view id plus "Attack" or "Special"; a view id of "x" on a special
            // attack asks for "xSpecial", and the view's own clip is used when none is found.
            clip = Singleton<GameSoundManager>.Instance.GetSFX($"{viewId}{attackPostfix}");
            if (clip == null)
                clip = attackResult.AttackType == GameActionType.MainAttack
                    ? mainCharacterView.MainAttackAudio
                    : mainCharacterView.SpecialAttackAudio;

            // True only for the character named "bassistMT" doing a main attack; it goes to
            // PlaySfx as its second argument.
            isBassistMainAttack = mainCharacter.CharacterName == "bassistMT" && attackResult.AttackType == GameActionType.MainAttack;
            Singleton<GameSoundManager>.Instance.PlaySfx(clip, isBassistMainAttack);
            // Must precede Animator.Play, since it sets animationName and fills the placers that
            // later steps use.
            SetAnimationName();

            Animator.enabled = true;

            // Скорость проигрывания анимации может стоять на Pause, так что важно проверить эту настройку здесь.
            if (Animator.speed != Singleton<TimeManager>.Instance.AnimationSpeed)
            {
                Animator.speed = Singleton<TimeManager>.Instance.AnimationSpeed;
            }

            Animator.Play(animationName);
            IsPlaying = true;
            // Cleared here so a return move left over from an earlier attack does not keep
            // running.
            IsMoving = false;
        }

        /// <summary>
        /// Shows one damage-over-time or regeneration text over the character using the first
        /// pooled text and hides the rest. The finish callback rides on that text and runs when
        /// UpdateEffectText hides it after ShowTextDuration.
        /// </summary>
        public void AnimateDot(BattleCharacter character, int deltaHealth, Action finishCallback)
        {
            effectTextStartTime = Time.time;
            isEffectTextStarted = true;

            BattleCharacter target = character;
            string str;
            Color color;

            // обработка результата для текста
            if (deltaHealth < 0)
            {
                // A delta of -12 gives "dot!", a line break and "-12" in the damage color.
                str = string.Format("{0}!\r\n{1}", "dot", deltaHealth);
                color = DamageColor;
            }
            else
            {
                // A delta of zero also lands here and shows as regeneration.
                str = string.Format("{0}\r\n{1}", "regeneration", deltaHealth);
                color = HealColor;
            }

            AffectionText effectText = effectTexts.Count == 0 ? CreateEffectText() : effectTexts[0];
            effectText.Init(target, str, color, finishCallback);
            effectText.SetEffectTextPosition(TextPosY.Evaluate(0), TextAlpha.Evaluate(0), TextScale.Evaluate(0));

            for (int effectTextIndex = 1; effectTextIndex < effectTexts.Count; effectTextIndex++)
            {
                effectTexts[effectTextIndex].gameObject.SetActive(false);
            }
        }

        public void InitializeAttack()
        {
        }

        /// <summary>
        /// New instances sit under the prefab's parent and join the pool, so later hits reuse them.
        /// </summary>
        private HitAnimationController CreateHitAnimation()
        {
            HitAnimationController hitAnim = Instantiate(HitAnimationPrefab);
            hitAnim.Cached3.SetParent(HitAnimationPrefab.Cached3.parent);
            hitAnimations.Add(hitAnim);
            return hitAnim;
        }
        private float hitInitTime;
        private bool isHitInited;
        /// <summary>
        /// Starts the blink timer and the texts first, then plays one hit skeleton per main target
        /// on a placer. A main attack uses the view's MainHit; a special uses SpecialHit or a
        /// fallback chosen by spell type. If no skeleton is found it warns and returns, but
        /// blinking and texts still run because they were started before the return.
        /// </summary>
        public void InitializeHit()
        {
            hitInitTime = Time.time;
            isHitInited = true;

            SetAffectionText();

            //play hit animation
            bool isMainHit = attackResult.AttackType == GameActionType.MainAttack;

            SkeletonDataAsset hit = isMainHit ? mainCharacterView.MainHit : mainCharacterView.SpecialHit;
            // Attack spells fall back to MainHit, heals and revival to HealData, taunt, execution,
            // purge and the two buffs to BuffData, and any other spell type to DebuffData.
            if (hit == null && !isMainHit)
            {
                switch (attackResult.SpellType)
                {
                    case AI.TypeOfSpell.attack: hit = mainCharacterView.MainHit; break;
                    case AI.TypeOfSpell.aoeAttack: hit = mainCharacterView.MainHit; break;
                    case AI.TypeOfSpell.dotAttack: hit = mainCharacterView.MainHit; break;
                    case AI.TypeOfSpell.singleHeal: hit = HealData; break;
                    case AI.TypeOfSpell.massHeal: hit = HealData; break;
                    case AI.TypeOfSpell.taunt: hit = BuffData; break;
                    case AI.TypeOfSpell.execution: hit = BuffData; break;
                    case AI.TypeOfSpell.purge: hit = BuffData; break;
                    case AI.TypeOfSpell.dmgBuff: hit = BuffData; break;
                    case AI.TypeOfSpell.armBuff: hit = BuffData; break;
                    case AI.TypeOfSpell.revival: hit = HealData; break;
                    default: hit = DebuffData; break;
                }
            }
            if (hit == null)
            {
                Debug.LogWarningFormat("No hit data for chracterId \"{0}\"", mainCharacter.DataId);
                return;
            }
            bool isBelow = (isMainHit ? mainCharacterView.IsMainHitBelow : mainCharacterView.IsSpecialHitBelow);
            // The effect is drawn one sort order below or above the placer's DrawOrder.
            int shift = isBelow ? -1 : 1;

            // Counts hits actually played and doubles as the pool index.
            int i = 0;
            for (int targetsIndex = 0; targetsIndex < placers.Length; targetsIndex++)
            {
                CharacterPlacer placer = placers[targetsIndex];
                // Only placers holding a main target get a hit.
                if (placer.IsEmpty || !attackResult.mainTargets.Contains(placer.TargetCharacter))
                    continue;
                var target = placer.TargetCharacter;

                // i rises by one per hit, so it reaches the pool size exactly when a new instance
                // is needed.
                HitAnimationController hitAnim = hitAnimations.Count == i ? CreateHitAnimation() : hitAnimations[i];
                Transform position = null;

                // A hit position outside body, head and center uses the character's root
                // transform.
                switch (isMainHit ? mainCharacterView.MainHitPosition : mainCharacterView.SpecialHitPosition)
                {
                    case TypeOfStatusEffectPosition.body:
                        position = target.Body;
                        break;
                    case TypeOfStatusEffectPosition.head:
                        position = target.Head;
                        break;
                    case TypeOfStatusEffectPosition.center:
                        position = target.Transf;
                        break;
                    default:
                        position = target.Transf;
                        break;
                }
                hitAnim.Play(hit, position, placer.sortingLayerName, placer.DrawOrder + shift);
                i++;
            }

            // Hides pooled hits left from an earlier attack that had more targets.
            for (int hitAnimIndex = i; hitAnimIndex < hitAnimations.Count; hitAnimIndex++)
            {
                hitAnimations[hitAnimIndex].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Builds the text and color for one target's result. Affected heals show "+DeltaHealth" in
        /// the heal color, and damage shows FullDamage in the damage color with a localized crit
        /// line at crit size. Resisted puts the translated affection name above the number tinted
        /// with DamageColor. Revive and affected with zero change leave the text null. Any other
        /// affection shows its translated name in MissColor.
        /// </summary>
        public string GetAffectionText(TotalAttackResult result, CharacterAttackResult charResult, out Color color)
        {
            color = MissColor;
            string str = null;
            switch (charResult.Affection)
            {
                case TypeOfAffection.affected:
                    // Heals show DeltaHealth but damage shows FullDamage, so a damage number can
                    // differ from the health change; a DeltaHealth of -30 with FullDamage 40 shows
                    // "40".
                    if (charResult.DeltaHealth > 0)
                    {
                        color = HealColor;
                        str = "+" + charResult.DeltaHealth;
                    }
                    else if (charResult.DeltaHealth < 0)
                    {
                        color = DamageColor;
                        str = charResult.FullDamage.ToString();
                        // The crit flag comes from the stored attack result, not from the result
                        // parameter.
                        if (attackResult.IsCritical)
                        {
                            str = string.Format("{0}!\r\n{1}", Singleton<LocalizationManager>.Instance.GetTranslation("crit"), str).ToStringSized(critFontSize);
                        }
                    }
                    break;
                case TypeOfAffection.resisted:
                    if (charResult.DeltaHealth > 0)
                    {
                        color = HealColor;
                        str = "+" + charResult.DeltaHealth;
                    }
                    else if (charResult.DeltaHealth < 0)
                    {
                        // Resisted damage keeps MissColor as the overall color; only the number
                        // gets DamageColor below.
                        str = charResult.FullDamage.ToString();
                        if (attackResult.IsCritical)
                        {
                            str = string.Format("{0}!\r\n{1}", Singleton<LocalizationManager>.Instance.GetTranslation("crit"), str).ToStringSized(critFontSize);
                        }
                    }
                    str = string.Format("{0}\r\n{1}", Singleton<LocalizationManager>.Instance.GetTranslation(charResult.Affection.ToString()), str.ToStringColorize(DamageColor));
                    break;
                // Null text here makes SetAffectionText show nothing for a revived target.
                case TypeOfAffection.revive:
                    break;
                case TypeOfAffection.miss:
                    str = Singleton<LocalizationManager>.Instance.GetTranslation(charResult.Affection.ToString());
                    break;
                case TypeOfAffection.cleanse:
                    str = Singleton<LocalizationManager>.Instance.GetTranslation(charResult.Affection.ToString());
                    break;
                case TypeOfAffection.immunity:
                    str = Singleton<LocalizationManager>.Instance.GetTranslation(charResult.Affection.ToString());
                    break;
                default:
                    str = Singleton<LocalizationManager>.Instance.GetTranslation(charResult.Affection.ToString());
                    break;
            }
            return str;
        }

        /// <summary>
        /// Takes one point of health from the first main target and spawns a fresh text showing "1"
        /// in the color GetAffectionText picks. The text is outside the pool, so it stays where it
        /// is placed until OnAttackAnimationFinished destroys it. It needs at least one main
        /// target.
        /// </summary>
        public void CreateAffectionText()
        {
            BattleCharacter target = attackResult.mainTargets[0];
            CharacterAttackResult charResult = attackResult.charResults.FirstOrDefault(x => x.Character == target);
            Color color = new Color();
            string str = GetAffectionText(attackResult, charResult, out color);
            int life = 1;

            target.CurrentHealth -= life;

            AffectionText effectText = Instantiate(EffectTextPrefab);
            effectText.transform.SetParent(EffectTextPrefab.transform.parent, false);
            tapEffectTexts.Add(effectText);

            effectText.Init(target, life.ToString(), color);
            effectText.SetEffectTextPosition(TextPosY.Evaluate(0), TextAlpha.Evaluate(0), TextScale.Evaluate(0));

            float angle = 1;
            float move = UnityEngine.Random.Range(1.0f, 5.0f);
            float alpha = 1;
            float scale = TextScale.Evaluate(angle);

            // This second placement replaces the first: no lift, full alpha, and the scale at
            // curve position 1.
            effectText.SetEffectTextPosition(0, alpha, scale);
        }

        /// <summary>
        /// Restarts the text timer and fills the pool with one text per main target that has text;
        /// with three targets where one is revived, two texts show and entries from index 2 on are
        /// hidden.
        /// </summary>
        private void SetAffectionText()
        {
            effectTextStartTime = Time.time;
            isEffectTextStarted = true;

            int i = 0;
            for (int targetsIndex = 0; targetsIndex < attackResult.mainTargets.Count; targetsIndex++)
            {
                BattleCharacter target = attackResult.mainTargets[targetsIndex];
                CharacterAttackResult charResult = attackResult.charResults.FirstOrDefault(x => x.Character == target);
                Color color = new Color();
                string str = GetAffectionText(attackResult, charResult, out color);

                if (string.IsNullOrEmpty(str))
                    continue;

                AffectionText effectText = i == effectTexts.Count ? CreateEffectText() : effectTexts[i];
                effectText.Init(target, str, color);
                effectText.SetEffectTextPosition(TextPosY.Evaluate(0), TextAlpha.Evaluate(0), TextScale.Evaluate(0));
                i++;
            }
            for (int effectTextIndex = i; effectTextIndex < effectTexts.Count; effectTextIndex++)
            {
                effectTexts[effectTextIndex].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Passing false to SetParent keeps the prefab's local layout instead of its world
        /// position.
        /// </summary>
        private AffectionText CreateEffectText()
        {
            AffectionText effectText = Instantiate(EffectTextPrefab);
            effectText.transform.SetParent(EffectTextPrefab.transform.parent, false);
            effectTexts.Add(effectText);
            return effectText;
        }

        /// <summary>
        /// The three updates are independent; each returns early when its timer is idle.
        /// </summary>
        private void Update()
        {
            UpdateEffectText();
            UpdateMoving();
            UpdateHit();
        }

        /// <summary>
        /// Blinks affected characters white, except the attacker and only on hostile attacks, then
        /// resets them. With BlinkingTime 1.2 and speed 2 the blink ends after 0.6 s; at 0.3 s
        /// progress is 0.3 × 2 / 1.2 = 0.5, which is fed to BlinkingCurve. The reset clears every
        /// non-attacker placer, affected or not.
        /// </summary>
        private void UpdateHit()
        {
            if (isPositive || !isHitInited)
                return;
            var time = Time.time;
            // End time is divided by speed and progress is multiplied by it, so the curve runs
            // from 0 to 1 at any speed.
            var finishTime = hitInitTime + BlinkingTime / Singleton<TimeManager>.Instance.AnimationSpeed;
            float factor = 0;
            // A frame landing exactly on finishTime matches neither branch, so the reset waits for
            // the next frame.
            if (time > hitInitTime && time < finishTime)
            {
                factor = (Time.time - hitInitTime) * Singleton<TimeManager>.Instance.AnimationSpeed / BlinkingTime;
                factor = BlinkingCurve.Evaluate(factor);

                foreach (var placer in placers)
                {
                    if (placer.IsEmpty || placer.TargetCharacter == mainCharacter || !placer.IsAffected)
                        continue;

                    placer.WhiteSetter.SetWhite(factor);
                }
            }
            else if (time > finishTime)
            {
                factor = 0;
                isHitInited = false;
                foreach (var placer in placers)
                {
                    if (placer.IsEmpty || placer.TargetCharacter == mainCharacter)
                        continue;

                    placer.WhiteSetter.SetWhite(factor);
                }
            }
        }

        /// <summary>
        /// Progress is elapsed time over ShowTextDuration times speed; with a duration of 1, speed
        /// 1.5 and 0.4 s elapsed it is 0.6. One shift, alpha and scale are applied to every pooled
        /// text, active or not.
        /// </summary>
        private void UpdateEffectText()
        {
            if (!isEffectTextStarted)
                return;

            float timeElapsed = (Time.time - effectTextStartTime) / ShowTextDuration * Singleton<TimeManager>.Instance.AnimationSpeed;
            if (timeElapsed > 1)
            {
                // All pooled texts are hidden; Hide fires each text's callback once, such as the
                // AnimateDot finish.
                isEffectTextStarted = false;
                foreach (var effectText in effectTexts)
                    effectText.Hide();
            }
            else
            {
                timeElapsed = Mathf.Clamp01(timeElapsed);

                float shift = TextPosY.Evaluate(timeElapsed);
                float alpha = TextAlpha.Evaluate(timeElapsed);
                float scale = TextScale.Evaluate(timeElapsed);
                foreach (var effectText in effectTexts)
                {
                    effectText.SetEffectTextPosition(shift, alpha, scale);
                }
            }
        }

        /// <summary>
        /// Runs the return to cells over ReturnToCellsDuration divided by speed, so 0.5 at speed 2
        /// takes 0.25 s. The curves feed x, y and scale to every placer, empty ones included, and
        /// the finish handler runs once time passes the end.
        /// </summary>
        private void UpdateMoving()
        {
            if (!IsMoving)
                return;

            float duration = ReturnToCellsDuration / Singleton<TimeManager>.Instance.AnimationSpeed;
            if (Time.time > time + duration)
            {
                OnAttackAnimationFinished();
                return;
            }

            float perFactor = (Time.time - time) / duration;
            perFactor = Mathf.Clamp01(perFactor);

            float x = CharactersXCurve.Evaluate(perFactor);
            float y = CharactersYCurve.Evaluate(perFactor);
            float scale = ScaleCurve.Evaluate(perFactor);

            foreach (var placer in placers)
            {
                placer.UpdateMove(x, y, scale);
            }
        }

        /// <summary>
        /// Needs the result and view that Animate stored. It starts the attacker's attack with the
        /// main or special spine id and puts every occupied placer into the scene at Scale. It hits
        /// only affected characters on the other field, then hides both fields and the active
        /// status effects.
        /// </summary>
        public void SetCharactersToAnimation()
        {
            bool isMainAttack = attackResult.AttackType == GameActionType.MainAttack;
            string id = isMainAttack ? mainCharacterView.MainAttackSpineId : mainCharacterView.SpecialAttackSpellId;
            mainCharacter.OnStartAttack(id);

            var targets = placers.Where(x => !x.IsEmpty);

            foreach (var target in targets)
            {
                if (target.TargetCharacter.Field != mainCharacter.Field)
                {
                    if (target.IsAffected)
                        target.TargetCharacter.OnHit();
                }
                target.SetToAnimation(Scale, Vector3.zero);
            }

            var playerField = Singleton<CombatManager>.Instance.PlayerField;
            var enemyField = Singleton<CombatManager>.Instance.EnemyField;
            playerField.gameObject.SetActive(false);
            enemyField.gameObject.SetActive(false);
            Singleton<StatusEffectAnimationController>.Instance.HideActive();
        }

        /// <summary>
        /// Starts the return move timer that UpdateMoving reads and puts occupied placers back in
        /// position. It stops all pooled hits and shows both fields again;
        /// OnAttackAnimationFinished follows once the return move ends.
        /// </summary>
        public void UnsetCharactersFromAnimation()
        {
            IsMoving = true;
            time = Time.time;

            foreach (var placer in placers)
            {
                if (placer.IsEmpty)
                    continue;

                placer.SetPosition();
            }

            foreach (var hitAnimation in hitAnimations)
            {
                hitAnimation.Stop();
            }

            var playerField = Singleton<CombatManager>.Instance.PlayerField;
            var enemyField = Singleton<CombatManager>.Instance.EnemyField;
            playerField.gameObject.SetActive(true);
            enemyField.gameObject.SetActive(true);
        }

        /// <summary>
        /// Ends the attack on each placed character and clears IsPlaying before the callback, so
        /// the callback sees the attack as over. DisableAnimator is handed to InvokeAction with
        /// 0.5, and the tap texts are destroyed.
        /// </summary>
        private void OnAttackAnimationFinished()
        {
            IsMoving = false;
            Singleton<StatusEffectAnimationController>.Instance.ShowActive();

            foreach (var placer in placers)
            {
                if (placer.IsEmpty)
                {
                    continue;
                }

                placer.TargetCharacter.OnEndAttack();
                placer.MoveFinish();
            }
            IsPlaying = false;

            this.InvokeAction(DisableAnimator, 0.5f);

            for (int i = 0; i < tapEffectTexts.Count; i++)
            {
                Destroy(tapEffectTexts[i].gameObject);
            }
            tapEffectTexts.Clear();

            if (attackAnimationCallback != null)
                attackAnimationCallback();
        }

        private void DisableAnimator()
        {
        }

        /// <summary>
        /// Chooses the animator state from the attacker's side, the target's side, the target count
        /// and the cell layout, then assigns placers. On the hostile branches more than two targets
        /// give FOUR and one gives ONE. Exactly two targets compare cells: a diagonal gives FOUR, a
        /// differing X gives TWO_H and the same X gives TWO_V. Cells (0,0) and (1,0) give a delta
        /// of (-1,0) and TWO_H.
        /// </summary>
        private void SetAnimationName()
        {
            isPositive = false;
            BattleCharacter mainTarget = attackResult.mainTargets.FirstOrDefault();
            if (mainTarget == null)
            {
                Debug.LogWarningFormat("NO TARGET! Character: {0} Spell: {1}", mainCharacter.DataId, attackResult.magicItem.dataId);
                // With no target the side comes from CombatManager.IsEnemy, and the attack counts
                // as positive.
                animationName = Singleton<CombatManager>.Instance.IsEnemy ? EnemyONE : PlayerONE;
                isPositive = true;
            }
            else if (mainCharacter.Field == Singleton<CombatManager>.Instance.PlayerField)
            {
                if (mainTarget.Field == Singleton<CombatManager>.Instance.EnemyField)//Главный игрок vs Главный противник
                {
                    if (attackResult.mainTargets.Count > 2)
                    {
                        animationName = PlayerVS_FOUR;
                    }
                    else if (attackResult.mainTargets.Count == 1)
                    {
                        animationName = PlayerVS_ONE;
                    }
                    else
                    {
                        // Compares the first two targets with each other, not with the attacker.
                        Point delta = attackResult.mainTargets[0].Cell.Position - attackResult.mainTargets[1].Cell.Position;
                        if (delta.X != 0 && delta.Y != 0)
                        {
                            animationName = PlayerVS_FOUR;
                        }
                        else if (delta.X != 0)
                        {
                            animationName = PlayerVS_TWO_H;
                        }
                        else
                        {
                            animationName = PlayerVS_TWO_V;
                        }
                    }
                }
                else //Главный игрок (+) любой_союзник
                {
                    if (attackResult.mainTargets.Count > 2)
                    {
                        animationName = PlayerPLUS_FOUR;
                    }
                    else if (attackResult.mainTargets.Count == 1)
                    {
                        if (mainTarget == mainCharacter)
                        {
                            animationName = PlayerONE;
                        }
                        else
                        {
                            // For a single ally the delta is measured from the attacker's cell.
                            Point delta = attackResult.mainTargets[0].Cell.Position - mainCharacter.Cell.Position;
                            if (delta.X != 0 && delta.Y != 0)
                            {
                                animationName = PlayerPLUS_FOUR;
                            }
                            else if (delta.X != 0)
                            {
                                animationName = PlayerPLUS_ONE_H;
                            }
                            else
                            {
                                animationName = PlayerPLUS_ONE_V;
                            }
                        }
                    }
                    else if (attackResult.mainTargets.Contains(mainCharacter))
                    {
                        mainTarget = attackResult.mainTargets.FirstOrDefault(x => x != mainCharacter);
                        // The delta uses the first target; if that is the attacker itself the
                        // delta is zero and ONE_V is chosen.
                        Point delta = attackResult.mainTargets[0].Cell.Position - mainCharacter.Cell.Position;
                        if (delta.X != 0 && delta.Y != 0)
                        {
                            animationName = PlayerPLUS_FOUR;
                        }
                        else if (delta.X != 0)
                        {
                            animationName = PlayerPLUS_ONE_H;
                        }
                        else
                        {
                            animationName = PlayerPLUS_ONE_V;
                        }
                    }
                    else
                    {
                        animationName = PlayerPLUS_FOUR;
                    }
                    isPositive = true;
                }
            }
            else
            {
                if (mainTarget.Field == Singleton<CombatManager>.Instance.EnemyField)//Главный противник (+) любой_союзник
                {
                    if (attackResult.mainTargets.Count > 2)
                    {
                        animationName = EnemyPLUS_FOUR;
                    }
                    else if (attackResult.mainTargets.Count == 1)
                    {
                        if (mainTarget == mainCharacter)
                        {
                            animationName = EnemyONE;
                        }
                        else
                        {
                            Point delta = attackResult.mainTargets[0].Cell.Position - mainCharacter.Cell.Position;
                            if (delta.X != 0 && delta.Y != 0)
                            {
                                animationName = EnemyPLUS_FOUR;
                            }
                            else if (delta.X != 0)
                            {
                                animationName = EnemyPLUS_ONE_H;
                            }
                            else
                            {
                                // Here a single ally in the same column gets EnemyPLUS_FOUR, while
                                // the player branch gives ONE_V.
                                animationName = EnemyPLUS_FOUR;
                            }
                        }
                    }
                    else if (attackResult.mainTargets.Contains(mainCharacter))
                    {
                        Point delta = attackResult.mainTargets[0].Cell.Position - mainCharacter.Cell.Position;
                        if (delta.X != 0 && delta.Y != 0)
                        {
                            animationName = EnemyPLUS_FOUR;
                        }
                        else if (delta.X != 0)
                        {
                            animationName = EnemyPLUS_ONE_H;
                        }
                        else
                        {
                            animationName = EnemyPLUS_ONE_V;
                        }
                    }
                    else
                    {
                        animationName = EnemyPLUS_FOUR;
                    }
                    isPositive = true;
                }
                else
                {
                    if (attackResult.mainTargets.Count > 2)
                    {
                        animationName = EnemyVS_FOUR;
                    }
                    else if (attackResult.mainTargets.Count == 1)
                    {
                        animationName = EnemyVS_ONE;
                    }
                    else
                    {
                        Point delta = attackResult.mainTargets[0].Cell.Position - attackResult.mainTargets[1].Cell.Position;
                        if (delta.X != 0 && delta.Y != 0)
                        {
                            animationName = EnemyVS_FOUR;
                        }
                        else if (delta.X != 0)
                        {
                            animationName = EnemyVS_TWO_H;
                        }
                        else
                        {
                            animationName = EnemyVS_TWO_V;
                        }
                    }
                }
            }

            int placerOrder = GetPlacerOrder(mainCharacter, isPositive);
            // Hostile attacks always put the attacker on order 0; friendly ones map its cell, so
            // cell 2 goes to order 3.
            placerOrder = isPositive ? placerOrder : 0;
            var placer = placers.First(x => x.Order == placerOrder);
            placer.SetTarget(mainCharacter);

            // Every other target is placed by cell. IsAffected is set only for targets with a
            // result entry, and it later drives OnHit in SetCharactersToAnimation and blinking in
            // UpdateHit.
            for (int targetsIndex = 0; targetsIndex < attackResult.mainTargets.Count; targetsIndex++)
            {
                BattleCharacter target = attackResult.mainTargets[targetsIndex];
                if (target == mainCharacter)
                    continue;
                int targetOrder = GetPlacerOrder(target, isPositive);
                CharacterPlacer targetPlacer = placers.First(x => x.Order == targetOrder);
                targetPlacer.SetTarget(target);

                var charResult = attackResult.charResults.FirstOrDefault(x => x.Character == target);
                if (charResult == null)
                    continue;

                // Resisted counts as affected only when health actually changed.
                targetPlacer.IsAffected = charResult.Affection == TypeOfAffection.affected
                    || (charResult.Affection == TypeOfAffection.resisted && charResult.DeltaHealth != 0);
            }
        }

        /// <summary>
        /// Friendly attacks map cells 0–3 to orders 1, 0, 3, 2, swapping within pairs. Hostile
        /// attacks map them to 2, 1, 4, 3, leaving order 0 for the attacker. Any other cell number
        /// maps to 5; cell 0 on a hostile attack gives 2.
        /// </summary>
        private int GetPlacerOrder(BattleCharacter character, bool isPositive)
        {
            switch (character.Cell.Number)
            {
                case 0: return isPositive ? 1 : 2;
                case 1: return isPositive ? 0 : 1;
                case 2: return isPositive ? 3 : 4;
                case 3: return isPositive ? 2 : 3;
                default: return 5;
            }
        }
    }
}
