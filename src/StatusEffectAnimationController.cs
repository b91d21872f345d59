/*
 * Shows status effect animations over battle fighters and recycles their instances. GetObject
 * takes an instance from a per-name pool, or instantiates a prefab that is loaded once from
 * StatusEffects/ and cached, and places it under ActiveRoot; ReturnToPool parks it under this
 * object, inactive. Each fighter has two lists: active animations that stay shown, and a queue
 * whose entries play one at a time, each one's IntroFinished starting the next. The Animate
 * methods fill the queues and share one counter and one callback, which is invoked after every
 * counted fighter's queue has drained, so only one such batch is tracked at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
namespace BAT
{
    public class StatusEffectAnimationController : Singleton<StatusEffectAnimationController>
    {
        /// <summary>
        /// Name of the damage-over-time animation. It matches TypeOfBuff.dot as text, so
        /// UpdateAnimations and AnimateAttackResult reach the same pool entry and prefab.
        /// </summary>
        private const string DOT = "dot";
        /// <summary>
        /// Parent of every animation handed out; HideActive and ShowActive toggle them all together
        /// through it.
        /// </summary>
        public Transform ActiveRoot;
        private const string EFFECTS_PREPATH = "StatusEffects/";


        /// <summary>
        /// Idle instances, keyed by effect name.
        /// </summary>
        protected readonly Dictionary<string, List<StatusEffectAnimation>> pool =
            new Dictionary<string, List<StatusEffectAnimation>>();

        /// <summary>
        /// Prefabs already loaded, searched by name before ContentLoader is asked.
        /// </summary>
        protected List<StatusEffectAnimation> prefabs = new List<StatusEffectAnimation>();
        /// <summary>
        /// Animations that stay on screen, per fighter; entries leave through OnAnimationHidden or
        /// RemoveAll.
        /// </summary>
        private Dictionary<BattleCharacter, List<StatusEffectAnimation>> _activeAnimations = new Dictionary<BattleCharacter, List<StatusEffectAnimation>>();
        /// <summary>
        /// Animations waiting to play their intro, per fighter; ShowAnimations takes them from the
        /// end of the list.
        /// </summary>
        private Dictionary<BattleCharacter, List<StatusEffectAnimation>> _animationsToShow = new Dictionary<BattleCharacter, List<StatusEffectAnimation>>();

        public StatusEffectAnimation GetObject(TypeOfStatusEffect statusEffect)
        {
            return GetObject(statusEffect.ToString());
        }

        /// <summary>
        /// Takes the last idle instance for the name, or returns null when the name has no list or
        /// the list is empty.
        /// </summary>
        private StatusEffectAnimation GetFromPool(string statusEffect)
        {
            if (!pool.ContainsKey(statusEffect))
            {
                return null;
            }

            var list = pool[statusEffect];

            if (list == null || list.Count == 0)
            {
                return null;
            }

            var animation = list.Last();
            list.Remove(animation);
            return animation;
        }

        /// <summary>
        /// A new instance gets Hidden wired to OnAnimationHidden, while pooled instances keep the
        /// handler from when they were created. Pooled or new, the instance moves under ActiveRoot
        /// with its local transform values kept. Returns null only when no prefab can be found or
        /// loaded for the name.
        /// </summary>
        public StatusEffectAnimation GetObject(string statusEffect)
        {
            var effect = GetFromPool(statusEffect);

            if (effect == null)
            {
                var prefab = prefabs.FirstOrDefault(x => x.StatusEffect.ToString() == statusEffect);

                if (prefab == null)
                {
                    prefab = Singleton<ContentLoader>.Instance.Load<StatusEffectAnimation>(
                        EFFECTS_PREPATH + statusEffect);
                    if (prefab == null)
                    {
                        return null;
                    }

                    prefabs.Add(prefab);
                }

                effect = Instantiate(prefab);

               effect.Hidden = OnAnimationHidden;
            }

            effect.transform.SetParent(ActiveRoot, false);
            return effect;
        }

        /// <summary>
        /// When an animation finishes hiding, it leaves its fighter's active list and goes back to
        /// the pool.
        /// </summary>
        private void OnAnimationHidden(StatusEffectAnimation animation)
        {
            _activeAnimations[animation.Character].Remove(animation);
            ReturnToPool(animation);
        }

        public void ReturnToPool(StatusEffectAnimation animation)
        {
            // The pool key is animation.StatusEffect, so it must equal the name later passed to
            // GetObject for the instance to be reused.
            pool.AddSafelyInList(animation.StatusEffect, animation);
            animation.transform.SetParent(transform, false);

            animation.transform.SetParent(transform, false);

            // Stays inactive under the controller until GetObject hands it out again.
            animation.gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides every handed-out animation at once by deactivating ActiveRoot; their lists are
        /// left untouched.
        /// </summary>
        public void HideActive()
        {
            ActiveRoot.gameObject.SetActive(false);
        }

        public void ShowActive()
        {
            ActiveRoot.gameObject.SetActive(true);
        }

        /// <summary>
        /// Used for dead fighters: each active animation is hidden and pooled directly, and then
        /// the list is emptied.
        /// </summary>
        private void RemoveAll(BattleCharacter character)
        {
            var animations = _activeAnimations.GetSafely(character);
            foreach (var animation in animations)
            {
                animation.HideIdle();
                ReturnToPool(animation);
            }

            animations.Clear();
        }

        /// <summary>
        /// Hides each active animation whose effect the fighter no longer has. Walking backwards
        /// keeps the remaining indices valid if Hide removes entries from this list through
        /// OnAnimationHidden.
        /// </summary>
        private void HideOld(BattleCharacter character, List<StatusEffectAnimation> activeAnimations)
        {
            for (var i = activeAnimations.Count - 1; i >= 0; i--)
            {
                var anim = activeAnimations[i];
                var status = character.activeModifiers.statusEffects.FirstOrDefault(x => x.effectName == anim.StatusEffect);
                if (status == null)
                {
                    anim.Hide();
                }
            }
        }
        /// <summary>
        /// Brings a fighter's animations in line with its modifiers. Stale ones are hidden, and
        /// each status effect without an active animation gets one queued. A dot animation is
        /// queued whenever spellDamages is not empty, and finally any queued permanent animations
        /// are made active too.
        /// </summary>
        private void UpdateAnimations(BattleCharacter character)
        {
            var activeAnimations = _activeAnimations.GetOrAddList(character);
            var animationsToShow = _animationsToShow.GetOrAddList(character);
            HideOld(character, activeAnimations);

            for (int i = 0; i < character.activeModifiers.statusEffects.Count; i++)
            {
                var statusEffect = character.activeModifiers.statusEffects[i];
                // A null entry ends the method here, before the dot check and the final pass.
                if (statusEffect == null)
                {
                    return;
                }

                var foundAnimation = activeAnimations.FirstOrDefault(x => x.StatusEffect == statusEffect.effectName);
                if (foundAnimation == null)
                {
                    AddAnimation(character, animationsToShow, activeAnimations, statusEffect.effectName);
                }
            }

            if (character.activeModifiers.spellDamages.Count != 0)
            {
                AddAnimation(character, animationsToShow, activeAnimations, DOT);
            }

            // Puts each queued permanent animation, including ones queued earlier, into the active
            // list once.
            for (var i = animationsToShow.Count - 1; i >= 0; i--)
            {
                var anim = animationsToShow[i];
                if (anim.IsPermanent && !activeAnimations.Contains(anim))
                {
                    activeAnimations.Add(anim);
                }
            }
        }

        /// <summary>
        /// Every new animation is queued to play its intro, but only permanent ones also join the
        /// active list, so non-permanent ones are no longer tracked after they play.
        /// </summary>
        private StatusEffectAnimation AddAnimation(BattleCharacter character, List<StatusEffectAnimation> animationsToShow, List<StatusEffectAnimation> activeAnimations, string animationId)
        {
            var animation = GetObject(animationId);
            animation.Character = character;
            animationsToShow.Add(animation);
            if (animation.IsPermanent)
            {
                activeAnimations.Add(animation);
            }
            return animation;
        }

        /// <summary>
        /// Number of fighters in the current batch whose queue has not yet drained.
        /// </summary>
        private int _charactersLeft;

        /// <summary>
        /// Single-fighter batch for the start of a turn. A dead fighter loses its animations and
        /// the callback runs at once. Otherwise the counter is 1 and the callback runs when this
        /// fighter's queue is empty, which may happen during this call if nothing was queued.
        /// </summary>
        public void AnimateOnStartTurn(BattleCharacter character, System.Action callback)
        {
            if (!character.IsAlive)
            {
                RemoveAll(character);
                callback?.Invoke();
                return;
            }
            _activeCallback = callback;
            _charactersLeft = 1;
            UpdateAnimations(character);
            ShowAnimations(character);
        }

        /// <summary>
        /// Only hides and removes effects that have expired and have an active animation; expired
        /// effects without one stay in the list here.
        /// </summary>
        public void OnStartTurn(List<BattleCharacter> characters)
        {
            foreach (var character in characters)
            {
                var activeAnimations = _activeAnimations.GetOrAddList(character);
                // Walks a copy: removing an effect here, and UpdateParameters dropping the other
                // expired ones, would otherwise skip their animations.
                foreach (var statusEffect in character.activeModifiers.statusEffects.ToList())
                {
                    var foundAnimation =
                        activeAnimations.FirstOrDefault(x => x.StatusEffect == statusEffect.effectName);
                    if (foundAnimation != null)
                    {
                        if (!statusEffect.IsAlive())
                        {
                            foundAnimation.Hide();
                            character.activeModifiers.statusEffects.Remove(statusEffect);
                            character.UpdateParameters();
                        }
                    }
                }
            }
        }

        private void ShowAnimations(StatusEffectAnimation animation)
        {
            ShowAnimations(animation.Character);
        }
        /// <summary>
        /// Plays the fighter's queue one entry per call, from the end. With queue [A, B], B is
        /// shown, its IntroFinished calls back here and A is shown, and the next call finds the
        /// queue empty and counts this fighter as done.
        /// </summary>
        public void ShowAnimations(BattleCharacter character)
        {
            var showQueue = _animationsToShow.GetOrAddList(character);
            if (showQueue.Count == 0)
            {
                OnCharacterAnimationsFinished();
                return;
            }
            var lastIndex = showQueue.Count - 1;
            var firstAnimation = showQueue[lastIndex];
            showQueue.RemoveAt(lastIndex);

            firstAnimation.IntroFinished = ShowAnimations;
            firstAnimation.Show();
        }

        private System.Action _activeCallback;
        /// <summary>
        /// Invokes the batch callback when the last counted fighter finishes.
        /// </summary>
        private void OnCharacterAnimationsFinished()
        {
            _charactersLeft--;
            if (_charactersLeft < 1)
            {
                _activeCallback.Invoke();
            }
        }

        /// <summary>
        /// Updates every living fighter and sets the counter before showing any queue. A fighter
        /// with an empty queue reports done at once, and without this order that would trigger the
        /// callback too early.
        /// </summary>
        public void AnimateSpawnState(List<BattleCharacter> characters, System.Action callback)
        {
            _charactersLeft = 0;
            _activeCallback = callback;
            var aliveCharacters = new List<BattleCharacter>();

            foreach (var character in characters)
            {
                if (!character.IsAlive)
                {
                    continue;
                }
                aliveCharacters.Add(character);
                UpdateAnimations(character);
            }

            _charactersLeft = aliveCharacters.Count;

            foreach (var character in aliveCharacters)
            {
                ShowAnimations(character);
            }
        }

        /// <summary>
        /// For each result, animations whose effect is gone are hidden. Fighters with no applied
        /// buffs are skipped, dead fighters lose their animations, and each dot or status effect
        /// buff queues an animation. Buffs of other types, and status effect buffs whose Buff is
        /// not an sStatusEffect, queue nothing.
        /// </summary>
        public void AnimateAttackResult(TotalAttackResult result, System.Action callback)
        {
            _activeCallback = callback;
            var affectedCharacters = new List<BattleCharacter>();

            foreach (var charResult in result.charResults)
            {
                var character = charResult.Character;
                var activeAnimations = _activeAnimations.GetOrAddList(character);
                var animationsToShow = _animationsToShow.GetOrAddList(character);

                HideOld(character, activeAnimations);

                if (charResult.BuffsApplied.Count == 0)
                {
                    continue;
                }
                if (!character.IsAlive)
                {
                    RemoveAll(character);
                    continue;
                }
                var noanim = true;
                foreach (var buff in charResult.BuffsApplied)
                {
                    string animationId;
                    if (buff.BuffType == AI.TypeOfBuff.dot)
                    {
                        animationId = AI.TypeOfBuff.dot.ToString();
                    }
                    else if (buff.BuffType == AI.TypeOfBuff.statusEffect)
                    {
                        var statusEffect = buff.Buff as sStatusEffect;
                        if (statusEffect == null)
                        {
                            continue;
                        }
                        animationId = statusEffect.effectName;
                    }
                    else
                    {
                        continue;
                    }

                    noanim = false;

                    // An effect that is already active is queued again so its intro replays,
                    // instead of a second instance being created.
                    var foundAnimationActive = activeAnimations.FirstOrDefault(x => x.StatusEffect == animationId);
                    if (foundAnimationActive == null)
                    {
                        AddAnimation(character, animationsToShow, activeAnimations, animationId);
                    }
                    else
                    {
                        animationsToShow.Add(foundAnimationActive);
                    }
                }
                // Only fighters with at least one queued animation count toward the batch.
                if (!noanim)
                {
                    affectedCharacters.Add(character);
                }
            }

            // The counter is set before any queue starts, for the same reason as in
            // AnimateSpawnState; with nothing queued, the callback runs at once.
            _charactersLeft = affectedCharacters.Count;
            if (_charactersLeft == 0)
            {
                _activeCallback.Invoke();
                return;
            }

            foreach (var character in affectedCharacters)
            {
                ShowAnimations(character);
            }
        }

        /// <summary>
        /// Shows the idle state of active animations for living fighters; it pairs with
        /// StatusEffectHideTemporary.
        /// </summary>
        public void ShowAnimationsAgain()
        {
            foreach (var kvp in _activeAnimations)
            {
                var character = kvp.Key;
                if (character == null || !character.IsAlive)
                {
                    continue;
                }
                var animations = kvp.Value;

                if (animations == null)
                {
                    continue;
                }

                foreach (var animation in animations)
                {
                    animation.ShowIdle();
                }
            }
        }

        /// <summary>
        /// Hides the idle state of every fighter's active animations without removing them, so
        /// ShowAnimationsAgain can bring them back.
        /// </summary>
        public void StatusEffectHideTemporary()
        {
            foreach (var kvp in _activeAnimations)
            {
                var character = kvp.Key;
                StatusEffectHideTemporary(character);
            }
        }

        public void StatusEffectHideTemporary(BattleCharacter character)
        {
            var animations = _activeAnimations.GetOrAddList(character);
            
                foreach (var animation in animations)
                {
                    animation.HideIdle();
                }

        }
    }
}
