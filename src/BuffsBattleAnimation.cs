/*
 * Shows a label over a fighter that lists each distinct buff type an action applied, coloured by
 * whether this animation is the positive or the negative kind. It raises StateChanged with
 * inProgress on start, and with finished once the duration, scaled by animation speed, has passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// Floating labels over a fighter for the buffs (or debuffs) an action gave it; reports
    /// finished once after its duration.
    /// </summary>
    public class BuffsBattleAnimation : MonoBehaviour
    {
        public bool IsPositive;
        public TypeOfStatusEffectPosition Position = TypeOfStatusEffectPosition.head;
        public TextMeshProUGUI Label;
        public float Duration = 1.2f;

        private float _endTime;
        private TypeOfPartState _state;

        public event Action<BuffsBattleAnimation, TypeOfPartState> StateChanged;

        public string CharacterId { get; set; }

        public void ShowAnimation(List<AppliedEffect> effects, string sortingLayerName, int sortingOrder)
        {
            var localization = Singleton<LocalizationManager>.Instance;
            var color = IsPositive ? localization.PositiveColor : localization.NegativeColor;
            var text = new StringBuilder();
            // Several effects of one buff type give a single line, translated by the type's enum
            // name.
            foreach (var buffType in effects.Select(x => x.BuffType).Distinct())
            {
                if (text.Length != 0)
                    text.Append("\n");
                text.Append(BuffsAnimationController.Instance.GetTranslation(buffType.ToString()));
            }

            if (Label != null)
            {
                Label.text = text.ToString();
                Label.color = color;
            }
            var renderer = GetComponent<Renderer>();
            if (renderer != null)
            {
                renderer.sortingLayerName = sortingLayerName;
                // One above the order passed in, so the label draws over anything at that order on
                // the same layer.
                renderer.sortingOrder = sortingOrder + 1;
            }

            gameObject.SetActive(true);
            // The duration is divided by the animation speed, so 1.2 s at speed 2 ends after 0.6
            // s.
            _endTime = Time.time + Duration / Singleton<TimeManager>.Instance.AnimationSpeed;
            SetState(TypeOfPartState.inProgress);
        }

        private void Update()
        {
            // Leaving inProgress on the first finished report keeps Update from raising it again.
            if (_state == TypeOfPartState.inProgress && Time.time >= _endTime)
                SetState(TypeOfPartState.finished);
        }

        private void SetState(TypeOfPartState state)
        {
            _state = state;
            StateChanged?.Invoke(this, state);
        }
    }
}
