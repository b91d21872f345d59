/*
 * Shows a spell's icon, its name and a text summary of its target and effects, all rebuilt
 * whenever Spell is assigned.
 */
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiSpellInfo : MonoBehaviour
    {
        private sMagicItem spell;

        public Image Icon;
        public Text SpellName;
        public Text Description;

        public sMagicItem Spell
        {
            get => spell;
            set
            {
                spell = value;
                // Assigning null stores it but leaves the previous icon and texts on screen.
                if (spell != null)
                {
                    Icon.sprite = ResourcesManager.Instance.GetSprite(spell.dataId);
                    SpellName.text = LocalizationManager.Instance.GetTranslation(spell.dataId);
                    UpdateSpellInfo();
                }
            }
        }

        private void UpdateSpellInfo()
        {
            var builder = new StringBuilder();
            // The layout is a translated "TARGET:" line, then the target enum's name translated,
            // then an "EFFECTS:" line, then one translated line per effect id.
            builder.AppendLine($"{LocalizationManager.Instance.GetTranslation("TARGET")}: ");
            builder.AppendLine($"{LocalizationManager.Instance.GetTranslation(spell.PriorityTarget.ToString())}");
            builder.AppendLine($"{LocalizationManager.Instance.GetTranslation("EFFECTS")}: ");
            foreach (var effect in spell.effects)
            {
                builder.AppendLine($"{LocalizationManager.Instance.GetTranslation(effect.effectId)}");
            }
            Description.text = builder.ToString();
        }
    }
}
