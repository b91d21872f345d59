/*
 * Shows a popup that lists a battle character's active modifiers, one row per non-zero effect.
 * Show fills rows from a reusable list in a fixed order of modifier kinds, keeping a running index
 * idx as the number of rows used, and hides any rows past idx. The row count then sets the grid
 * and popup heights, and GetPosition moves the requested position so the resized popup stays on
 * screen. OnInit must run first, because it caches the transforms, the row template and the
 * screen-to-reference scale that Show and GetPosition read.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiActiveModifiersPopup : GuiPopupBase
    {
        public TextMeshProUGUI PlayerNameText;
        private GuiActiveModifier _guiModifier;
        private readonly List<GuiActiveModifier> _guiBuffs = new List<GuiActiveModifier>();
        private RectTransform _popupTransform;
        /// <summary>
        /// Screen pixels per CanvasScaler reference unit on each axis. For example, a 1920x1080
        /// screen with a 960x540 reference gives (2, 2).
        /// </summary>
        private Vector2 _canvasScale;
        /// <summary>
        /// Screen size in pixels at init; GetPosition clamps against this corner.
        /// </summary>
        private Vector2 _maxPosition;
        private GridLayoutGroup _grid;
        private RectTransform _gridTransform;
        private ContentSizeFitter _fitter;
        public RectOffset Padding;

        protected override void OnInit()
        {
            base.OnInit();
            // The popup panel is taken to be the first child; Show resizes and positions it.
            _popupTransform = transform.GetChild(0) as RectTransform;
            _grid = _popupTransform.GetComponentInChildren<GridLayoutGroup>(true);
            _gridTransform = _grid.transform as RectTransform;
            var scaler = transform.GetComponentInParent<CanvasScaler>();
            _canvasScale.x = Screen.width / scaler.referenceResolution.x;
            _canvasScale.y = Screen.height / scaler.referenceResolution.y;
            _maxPosition = new Vector2(Screen.width, Screen.height);

            _guiModifier = GetComponentInChildren<GuiActiveModifier>(true);
        }

        public void Show(BattleCharacter character, Vector3 position)
        {
            Show();
            PlayerNameText.text = LocalizationManager.Instance.GetTranslation(character.DataId);
            var mods = character.activeModifiers;
            // Next free row index; after all the loops it equals the number of rows shown.
            var idx = 0;

            // Spell damage rows are always added, always coloured negative, and show the min - max
            // damage range.
            foreach (var mod in mods.spellDamages)
            {
                var modif = _guiBuffs.GetItem(_guiModifier, idx);
                var title = LocalizationManager.Instance.GetTranslation("dot");
                modif.SetValue(title, $"{mod.minDmg} - {mod.maxDmg}", false, mod.durationTurns);
                idx++;
            }

            foreach (var mod in mods.healthBuffs)
            {
                // A buff field whose value is zero is skipped, so one buff record can produce
                // zero, one or several rows.
                if (mod.healthMax != 0f)
                {
                    var modif = _guiBuffs.GetItem(_guiModifier, idx);
                    var title = LocalizationManager.Instance.GetTranslation("healthBuff");
                    modif.SetValue(title, $"{mod.healthMax.ToPercent()}%", mod.healthMax > 0f, mod.durationTurns);
                    idx++;
                }

                if (mod.healingCoeff != 0f)
                {
                    var modif = _guiBuffs.GetItem(_guiModifier, idx);
                    var title = LocalizationManager.Instance.GetTranslation("heal");
                    // The heal row shows a range around healingCoeff widened by deviation. For
                    // example, 0.5 with deviation 0.2 gives 0.4 to 0.6. This row is always
                    // coloured positive.
                    var min = mod.healingCoeff * (1 - mod.deviation);
                    var max = mod.healingCoeff * (1 + mod.deviation);
                    modif.SetValue(title, $"{min.ToPercent()}%-{max.ToPercent()}%", true,
                        mod.durationTurns);
                    idx++;
                }
            }

            foreach (var mod in mods.attackBuffs)
            {
                if (mod.accuracy != 0f)
                {
                    var modif = _guiBuffs.GetItem(_guiModifier, idx);
                    var title = LocalizationManager.Instance.GetTranslation("accuracyBuff");
                    modif.SetValue(title, $"{mod.accuracy.ToPercent()}%", mod.accuracy > 0f, mod.durationTurns);
                    idx++;
                }

                if (mod.stunChance != 0f)
                {
                    var modif = _guiBuffs.GetItem(_guiModifier, idx);
                    var title = LocalizationManager.Instance.GetTranslation("stunChanceBuff");
                    modif.SetValue(title, $"{mod.stunChance.ToPercent()}%", mod.stunChance > 0f, mod.durationTurns);
                    idx++;
                }
            }

            foreach (var mod in mods.criticalBuffs)
            {
                if (mod.critHitChance != 0f)
                {
                    var modif = _guiBuffs.GetItem(_guiModifier, idx);
                    var title = LocalizationManager.Instance.GetTranslation("critChance");
                    modif.SetValue(title, $"{mod.critHitChance.ToPercent()}%", mod.critHitChance > 0f, mod.durationTurns);
                    idx++;
                }

                if (mod.critHitDamage != 0f)
                {
                    var modif = _guiBuffs.GetItem(_guiModifier, idx);
                    var title = LocalizationManager.Instance.GetTranslation("critDamage");
                    modif.SetValue(title, $"{mod.critHitDamage.ToPercent()}%", mod.critHitDamage > 0f,
                        mod.durationTurns);
                    idx++;
                }
            }

            foreach (var mod in mods.defenseBuffs)
            {
                if (mod.defensePoints != 0)
                {
                    var modif = _guiBuffs.GetItem(_guiModifier, idx);
                    var title = LocalizationManager.Instance.GetTranslation("defenseBuff");
                    // Defense points print as the raw number with a percent sign, without
                    // ToPercent.
                    modif.SetValue(title, $"{mod.defensePoints}%", mod.defensePoints > 0, mod.durationTurns);
                    idx++;
                }

                if (mod.dodgeChance != 0f)
                {
                    var modif = _guiBuffs.GetItem(_guiModifier, idx);
                    var title = LocalizationManager.Instance.GetTranslation("dodgeBuff");
                    modif.SetValue(title, $"{mod.dodgeChance.ToPercent()}%", mod.dodgeChance > 0f, mod.durationTurns);
                    idx++;
                }

                if (mod.resist != 0f)
                {
                    var modif = _guiBuffs.GetItem(_guiModifier, idx);
                    var title = LocalizationManager.Instance.GetTranslation("resistBuff");
                    modif.SetValue(title, $"{mod.resist.ToPercent()}%", mod.resist > 0f, mod.durationTurns);
                    idx++;
                }
            }

            foreach (var mod in mods.damageBuffs)
            {
                if (mod.damageModifier != 0f)
                {
                    var modif = _guiBuffs.GetItem(_guiModifier, idx);
                    var title = LocalizationManager.Instance.GetTranslation("damageBuff");
                    // The colour comes from the buff's own IsPositive, not from the sign of
                    // damageModifier.
                    modif.SetValue(title, $"{mod.damageModifier.ToPercent()}%", mod.IsPositive(), mod.durationTurns);
                    idx++;
                }
            }

            foreach (var mod in mods.initiativeBuffs)
            {
                // Initiative rows are always added and show the raw points with no percent sign.
                var modif = _guiBuffs.GetItem(_guiModifier, idx);
                var title = LocalizationManager.Instance.GetTranslation("initiativeBuff");
                modif.SetValue(title, $"{mod.initiativePoints}", mod.initiativePoints > 0, mod.durationTurns);
                idx++;
            }

            foreach (var mod in mods.statusEffects)
            {
                var modif = _guiBuffs.GetItem(_guiModifier, idx);
                // The effect name is used as the translation key, and the value text is left
                // empty.
                var title = LocalizationManager.Instance.GetTranslation(mod.effectName);
                modif.SetValue(title, string.Empty, mod.IsPositive(), mod.durationTurns);
                idx++;
            }

            // Rows left over from an earlier, longer list are hidden rather than removed, so later
            // calls can reuse them.
            for (var i = idx; i < _guiBuffs.Count; i++)
            {
                _guiBuffs[i].gameObject.SetActive(false);
            }

            // The grid height is one cell per row plus the grid's padding. For example, 3 rows of
            // 40 with padding 10 and 10 gives 140. The popup adds Padding.top and Padding.bottom,
            // and the grid is inset Padding.top from the popup's top.
            var height = _grid.cellSize.y * idx + _grid.padding.top + _grid.padding.bottom;
            _popupTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height + Padding.top + Padding.bottom);
            _gridTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, Padding.top, height);

            // Positioning comes after resizing because GetPosition reads the popup's new rect.
            _popupTransform.position = GetPosition(_popupTransform, position);
        }

        /// <summary>
        /// Clamps a screen position so that the rect, placed with its pivot there, fits on screen.
        /// The size is scaled to pixels and split into the extent left of or below the pivot
        /// (fromCenter) and the extent right of or above it (fromCenterR). fromCenterInv is the gap
        /// at the left/bottom edge and fromCenterInvR the gap at the right/top; a negative gap
        /// shifts the position back by that amount. For example, with a screen width of 1920, width
        /// 400 and pivot 0.5, x=100 becomes 200 and x=1850 becomes 1720.
        /// </summary>
        public Vector3 GetPosition(RectTransform rTransf, Vector2 position)
        {
            var size = new Vector2(rTransf.rect.width, rTransf.rect.height);
            size = new Vector2(size.x * _canvasScale.x, size.y * _canvasScale.y);
            var fromCenter = new Vector2(size.x * rTransf.pivot.x, size.y * rTransf.pivot.y);
            var fromCenterR = size - fromCenter;
            var fromCenterInv = position - fromCenter;
            var fromCenterInvR = _maxPosition - position - fromCenterR;

            // If the rect is larger than the screen, both gaps can be negative; the left/bottom
            // correction wins and the else skips the other.
            if (fromCenterInv.x < 0f)
            {
                position.x -= fromCenterInv.x;
            }
            else if (fromCenterInvR.x < 0f)
            {
                position.x += fromCenterInvR.x;
            }

            if (fromCenterInv.y < 0f)
            {
                position.y -= fromCenterInv.y;
            }
            else if (fromCenterInvR.y < 0f)
            {
                position.y += fromCenterInvR.y;
            }

            return position;
        }
    }
}
