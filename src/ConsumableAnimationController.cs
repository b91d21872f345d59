/*
 * Shows the outcome of a consumable as floating texts over its main targets and calls the finish
 * callback once they have risen. Animate picks one text for each main target that has a result
 * with something to show, reusing pooled AffectionText instances before creating new ones, and
 * hides the unused rest. Update then moves the shown texts each frame by elapsed time scaled by
 * the time manager's animation speed, and Finish hides every text and calls back once. If the
 * component is not active and enabled, Update never runs, so Animate finishes at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// Shows what a consumable did: a floating text over each target (heal, damage or the kind of
    /// miss), then hands the turn back. Consumables have no attack close-up.
    /// </summary>
    public class ConsumableAnimationController : Singleton<ConsumableAnimationController>
    {
        public AffectionText EffectTextPrefab;
        public Color HealColor = Color.green;
        public Color DamageColor = Color.red;
        public Color EffectColor = Color.white;
        public float Duration = 1f;
        /// <summary>
        /// How far the texts rise over the animation, in world units.
        /// </summary>
        public float TextRise = 0.5f;

        /// <summary>
        /// Pool of created texts; entries from _shown onward are idle and kept for reuse.
        /// </summary>
        private readonly List<AffectionText> _texts = new List<AffectionText>();
        /// <summary>
        /// Non-null only while an animation runs; Update does nothing once it is cleared.
        /// </summary>
        private Action _finishCallback;
        private float _startTime;
        private int _shown;

        public void Animate(TotalAttackResult result, Action finishCallback)
        {
            _finishCallback = finishCallback;
            _startTime = Time.time;
            _shown = 0;

            var results = result.charResults;
            foreach (var target in result.mainTargets)
            {
                // Targets with no entry in charResults are skipped and take no text slot.
                var charResult = results.FirstOrDefault(x => x.Character == target);
                if (charResult == null)
                    continue;
                var text = GetText(charResult, out var color);
                if (string.IsNullOrEmpty(text) || EffectTextPrefab == null)
                    continue;

                // Reuses the text at slot _shown if the pool has one, otherwise grows the pool by
                // one.
                var effectText = _shown < _texts.Count ? _texts[_shown] : CreateText();
                effectText.Init(target, text, color);
                effectText.SetEffectTextPosition(0f, 1f, 1f);
                _shown++;
            }
            for (var i = _shown; i < _texts.Count; i++)
                _texts[i].gameObject.SetActive(false);

            if (!isActiveAndEnabled)
                Finish();
        }

        private string GetText(CharacterAttackResult charResult, out Color color)
        {
            var localization = Singleton<LocalizationManager>.Instance;
            color = EffectColor;
            // When health changed, its sign picks the text and colour: a DeltaHealth of 15 gives
            // "+15" in HealColor, -7 gives "-7" in DamageColor. With no change, affected shows
            // nothing while resisted and revive show their translated name.
            switch (charResult.Affection)
            {
                case TypeOfAffection.affected:
                case TypeOfAffection.resisted:
                case TypeOfAffection.revive:
                    if (charResult.DeltaHealth > 0)
                    {
                        color = HealColor;
                        return "+" + charResult.DeltaHealth;
                    }
                    if (charResult.DeltaHealth < 0)
                    {
                        color = DamageColor;
                        return charResult.DeltaHealth.ToString();
                    }
                    return charResult.Affection == TypeOfAffection.affected ? null : localization.GetTranslation(charResult.Affection.ToString());
                case TypeOfAffection.none:
                    return null;
                default:
                    // Every other outcome shows the translation keyed by the enum value's name.
                    return localization.GetTranslation(charResult.Affection.ToString());
            }
        }

        private AffectionText CreateText()
        {
            var text = Instantiate(EffectTextPrefab);
            // Copies go under the prefab's own parent, keeping its local layout.
            text.transform.SetParent(EffectTextPrefab.transform.parent, false);
            _texts.Add(text);
            return text;
        }

        private void Update()
        {
            if (_finishCallback == null)
                return;

            // Progress runs from 0 to 1; with Duration 1 and an animation speed of 2 it reaches 1
            // after half a second. Texts rise by TextRise times progress while the second value
            // falls as 1 minus progress squared, 0.75 at progress 0.5.
            var progress = (Time.time - _startTime) * Singleton<TimeManager>.Instance.AnimationSpeed / Duration;
            if (progress >= 1f)
            {
                Finish();
                return;
            }
            for (var i = 0; i < _shown; i++)
                _texts[i].SetEffectTextPosition(TextRise * progress, 1f - progress * progress, 1f);
        }

        private void Finish()
        {
            foreach (var text in _texts)
                text.gameObject.SetActive(false);
            // The callback is cleared before it is invoked, so an Animate started from inside it
            // is not wiped out.
            var callback = _finishCallback;
            _finishCallback = null;
            callback?.Invoke();
        }
    }
}
