/*
 * A Unity popup that shows a hint for a character's spell: either a localized title and
 * description, or, when a GridLayoutGroup sits under the popup, an upgrade level, target icon,
 * duration and rows of effects summed from the spell's parts. Show runs Init on its first call,
 * picks one of four upgrades on the character, fills the panel through ShowUpgrade, then places
 * the popup beside the target through GetPosition. Init caches the canvas-to-screen scale and
 * screen size that GetPosition relies on. Hide deactivates the object and is also wired to the
 * close button.
 */
namespace BAT
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;
	using System.Linq;
	using Object = UnityEngine.Object;

    public class GuiSpellHintScreen : MonoBehaviour
	{
		[SerializeField]
		public TextMeshProUGUI Title;
		[SerializeField]
		public TextMeshProUGUI Description;
		[SerializeField]
		public TextMeshProUGUI Level;
		[SerializeField]
		public TextMeshProUGUI Duration;
		[SerializeField]
		public Image Target;

		/// <summary>
		/// Lookup from target kind to sprite; ShowUpgrade takes the first entry whose Target equals
		/// the skill's PriorityTarget.
		/// </summary>
		[SerializeField]
		public List<TargetIcon> Icons = new List<TargetIcon>();

		/// <summary>
		/// Found inside the grid by Init and passed, with a row index, to GetItem on _guiEffects to
		/// get effect rows.
		/// </summary>
		private GuiSkillEffect _guiEffectPrefab;
		private GridLayoutGroup _grid;

		/// <summary>
		/// Margin around the grid inside the popup: top is the grid's inset, and top plus bottom
		/// are added to the popup height.
		/// </summary>
		[SerializeField]
		public RectOffset Padding;

		[SerializeField]
		public Button CloseButton;

		private RectTransform _popupTransform;
		private RectTransform _gridTransform;

		/// <summary>
		/// Rows kept between calls; rows past the current count are hidden at the end of
		/// ShowUpgrade.
		/// </summary>
		private List<GuiSkillEffect> _guiEffects = new List<GuiSkillEffect>();
		/// <summary>
		/// Scratch list that ShowUpgrade clears before refilling.
		/// </summary>
		private List<sMagicEffect> _effects = new List<sMagicEffect>();

		/// <summary>
		/// Screen pixels per reference unit on each axis; a 1920 pixel wide screen with a 1280
		/// reference width gives 1.5.
		/// </summary>
		private Vector3 _canvasScale;
		/// <summary>
		/// Screen size in pixels, captured once in Init and used as the right edge when clamping.
		/// </summary>
		private Vector3 _maxPosition;

		private bool _isInited = false;

		private sMagicItem _skill;

		/// <summary>
		/// Runs its body once. It needs the popup panel as the first child and a CanvasScaler in a
		/// parent. Without a grid, _gridTransform and the prefab stay null and Show uses the plain
		/// title mode.
		/// </summary>
		protected void Init()
		{
			if (_isInited)
			{ 
				return;
			}
			_isInited = true;
			CloseButton.onClick.AddListener(Hide);
			// The first child, not the root, is the panel that is resized and moved.
			_popupTransform = transform.GetChild(0) as RectTransform;
			// Passing true also finds the grid and row template while they are inactive.
			_grid = _popupTransform.GetComponentInChildren<GridLayoutGroup>(true);
			if (_grid != null)
			{
				_gridTransform = _grid.transform as RectTransform;
				_guiEffectPrefab = _grid.GetComponentInChildren<GuiSkillEffect>(true);
			}

			var scaler = transform.GetComponentInParent<CanvasScaler>();
			_canvasScale.x = Screen.width / scaler.referenceResolution.x;
			_canvasScale.y = Screen.height / scaler.referenceResolution.y;
            _maxPosition = new Vector2(Screen.width, Screen.height);
        }

		/// <summary>
		/// The attack spell maps to the Main1 or Main2 upgrade and any other item to Special1 or
		/// Special2, with isMainUpgrade choosing the first of each pair.
		/// </summary>
		public void Show(BattleCharacter character, sMagicItem item, RectTransform targetTr, bool isMainUpgrade = true)
		{
			Init();
			gameObject.SetActive(true);
			if (_grid != null)
			{
				if (item == character.AttackSpell)
				{
					if (isMainUpgrade)
					{
						ShowUpgrade(character, item, character.Upgrades.Main1, isMainUpgrade, targetTr);
					}
					else
					{
						ShowUpgrade(character, item, character.Upgrades.Main2, isMainUpgrade, targetTr);
					}
				}
				else
				{
					if (isMainUpgrade)
					{
						ShowUpgrade(character, item, character.Upgrades.Special1, isMainUpgrade, targetTr);
					}
					else
					{
						ShowUpgrade(character, item, character.Upgrades.Special2, isMainUpgrade, targetTr);
					}
				}
			}
			else
			{
				Title.text = LocalizationManager.Instance.GetTranslation(item.dataId);
				if (Description != null)
				{
					Description.text = LocalizationManager.Instance.GetDescriptionTranslation(item.dataId);
				}
			}

			// This runs after the content is filled, because GetPosition reads the popup height
			// that ShowUpgrade has just set.
			_popupTransform.position = GetPosition(_popupTransform, targetTr, isMainUpgrade);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		private void ShowUpgrade(BattleCharacter self, sMagicItem skill, SkillUpgrade upgrade, bool isMainUpgrade, RectTransform targetTr)
		{
			_effects.Clear();
			var level = upgrade.Level;
			// The main upgrade shows the next level, so Level 2 is shown as 3.
			if (isMainUpgrade)
			{
				level++;
			}
			Level.text = string.Format("{0} {1}", LocalizationManager.Instance.GetTranslation("level"), level);
			Title.text = LocalizationManager.Instance.GetTranslation(upgrade.DataId);
			if (Description != null)
			{
				Description.text = LocalizationManager.Instance.GetDescriptionTranslation(upgrade.DataId);
			}
			// A levelled upgrade builds a new skill from its applied effects. At level 0 the base
			// spell is loaded and its level 0 parts are removed before Init.
			if (upgrade.Level != 0)
			{
				upgrade.GetAppliedEffects(_effects);
				_skill = new sMagicItem();
				_skill.AddMagicParts(_effects);
			}
			else
			{
				_skill = SpellsManager.Instance.GetSpellWithoutInit(skill.dataId);
				// The loop runs backwards so RemoveAt does not shift entries that are still to be
				// visited.
				for (int i = _skill.effects.Count - 1; i >= 0; i--)
				{
					var effect = _skill.effects[i];
					if (effect.level == 0)
					{
						_skill.effects.RemoveAt(i);
					}
				}
				_skill.Init();
			}
			// Index of the next row; each block that fills a row increments it, so rows appear in
			// the order of the blocks below.
			var count = 0;
			Target.sprite = Icons.FirstOrDefault(x => x.Target == _skill.PriorityTarget).Sprite;
			// A buff shows its durationTurns; any other priority part shows one turn.
			if (_skill.PriorityPart is sBuff buff)
			{
				Duration.text = buff.durationTurns.ToString();
			}
			else
			{
				Duration.text = "1";
			}
			if (_skill.Revivals.Count > 0)
			{
				var val = 0f;
				foreach (var revival in _skill.Revivals)
				{
					val += revival.healthPercent;
				}
				var effect = _guiEffects.GetItem(_guiEffectPrefab, count);
				effect.Title.text = LocalizationManager.Instance.GetTranslation("revive");
				effect.Value.text = string.Format("{0}%", val.ToPercent());
				count++;
			}
			if (_skill.SpellDamages.Count > 0)
			{
				// The range starts from the character's own damage. Each spell part is scaled by
				// its modifier and rounded up, and the result is written back into the part: min 5
				// with modifier 1.5 becomes 8.
				var dmg = new sDamage();
				dmg += self.Damage;
				foreach (var sDmg in _skill.SpellDamages)
				{
					sDmg.minDmg = Mathf.CeilToInt(sDmg.minDmg * sDmg.damageModifier);
					sDmg.maxDmg = Mathf.CeilToInt(sDmg.maxDmg * sDmg.damageModifier);
					dmg.minDmg += sDmg.minDmg;
					dmg.maxDmg += sDmg.maxDmg;
				}
				var effect = _guiEffects.GetItem(_guiEffectPrefab, count);
				effect.Title.text = LocalizationManager.Instance.GetTranslation("damage");
				effect.Value.text = string.Format("{0}-{1}", dmg.minDmg, dmg.maxDmg);
				count++;
			}
			if (_skill.DamageBuffs.Count > 0)
			{
				// Modifiers multiply, and zeros are skipped so they cannot wipe out the product:
				// 1.2 and 1.5 give 1.8.
				var val = 1f;
				foreach (var damageBuff in _skill.DamageBuffs)
				{
					if (damageBuff.damageModifier != 0f)
					{
						val *= damageBuff.damageModifier;
					}
				}
				var effect = _guiEffects.GetItem(_guiEffectPrefab, count);
				effect.Title.text = LocalizationManager.Instance.GetTranslation("damageBuff");
				effect.Value.text = string.Format("{0}%", val.ToPercent());
				count++;
			}
			if (_skill.DefenseBuffs.Count > 0)
			{
				// Defense, critical, attack and health buffs are summed field by field, and each
				// field gets a row only when its total is nonzero.
				var def = new sDefenseBuff();
				foreach (var defenseBuff in _skill.DefenseBuffs)
				{
					def.defensePoints += defenseBuff.defensePoints;
					def.dodgeChance += defenseBuff.dodgeChance;
					def.resist += defenseBuff.resist;
				}
				if (def.defensePoints != 0)
				{
					var effect = _guiEffects.GetItem(_guiEffectPrefab, count);
					effect.Title.text = LocalizationManager.Instance.GetTranslation("defenseBuff");
					// Defense points are shown as they are, without ToPercent, unlike the other
					// fields.
					effect.Value.text = string.Format("{0}%", def.defensePoints);
					count++;
				}
				if (def.dodgeChance != 0)
				{
					var effect = _guiEffects.GetItem(_guiEffectPrefab, count);
					effect.Title.text = LocalizationManager.Instance.GetTranslation("dodgeBuff");
					effect.Value.text = string.Format("{0}%", def.dodgeChance.ToPercent());
					count++;
				}
				if (def.resist != 0)
				{
					var effect = _guiEffects.GetItem(_guiEffectPrefab, count);
					effect.Title.text = LocalizationManager.Instance.GetTranslation("resistBuff");
					effect.Value.text = string.Format("{0}%", def.resist.ToPercent());
					count++;
				}
			}
			if (_skill.CriticalBuffs.Count > 0)
			{
				var crit = new sCritical();
				foreach (var critBuff in _skill.CriticalBuffs)
				{
					crit.critHitChance += critBuff.critHitChance;
					crit.critHitDamage += critBuff.critHitDamage;
				}
				if (crit.critHitChance != 0)
				{
					var effect = _guiEffects.GetItem(_guiEffectPrefab, count);
					effect.Title.text = LocalizationManager.Instance.GetTranslation("critChance");
					effect.Value.text = string.Format("{0}%", crit.critHitChance.ToPercent());
					count++;
				}
				if (crit.critHitDamage != 0)
				{
					var effect = _guiEffects.GetItem(_guiEffectPrefab, count);
					effect.Title.text = LocalizationManager.Instance.GetTranslation("critDamage");
					effect.Value.text = string.Format("{0}%", crit.critHitDamage.ToPercent());
					count++;
				}
			}
			if (_skill.AttackBuffs.Count > 0)
			{
				var atkBuff = new sAttackBuff();
				foreach (var attackBuff in _skill.AttackBuffs)
				{
					atkBuff.accuracy += attackBuff.accuracy;
					atkBuff.stunChance += attackBuff.stunChance;
				}
				if (atkBuff.accuracy != 0)
				{
					var effect = _guiEffects.GetItem(_guiEffectPrefab, count);
					effect.Title.text = LocalizationManager.Instance.GetTranslation("accuracyBuff");
					effect.Value.text = string.Format("{0}%", atkBuff.accuracy.ToPercent());
					count++;
				}
				if (atkBuff.stunChance != 0)
				{
					var effect = _guiEffects.GetItem(_guiEffectPrefab, count);
					effect.Title.text = LocalizationManager.Instance.GetTranslation("stunChanceBuff");
					effect.Value.text = string.Format("{0}%", atkBuff.stunChance.ToPercent());
					count++;
				}
			}
			if (_skill.HealthBuffs.Count > 0)
			{
				var hp = new sHealthBuff();
				foreach (var healthBuff in _skill.HealthBuffs)
				{
					hp.healthMax += healthBuff.healthMax;
					hp.healingCoeff += healthBuff.healingCoeff;
				}
				if (hp.healingCoeff != 0)
				{
					var effect = _guiEffects.GetItem(_guiEffectPrefab, count);
					effect.Title.text = LocalizationManager.Instance.GetTranslation("heal");
					effect.Value.text = string.Format("{0}%", hp.healingCoeff.ToPercent());
					count++;
				}
				if (hp.healthMax != 0)
				{
					var effect = _guiEffects.GetItem(_guiEffectPrefab, count);
					effect.Title.text = LocalizationManager.Instance.GetTranslation("healthBuff");
					effect.Value.text = string.Format("{0}%", hp.healthMax.ToPercent());
					count++;
				}
			}
			if (_skill.InitiativeBuffs.Count > 0)
			{
				// Initiative is a summed integer and is shown without a percent sign.
				var initiative = 0;
				foreach (var initiativeBuff in _skill.InitiativeBuffs)
				{
					initiative += initiativeBuff.initiativePoints;
				}
				if (initiative != 0)
				{
					var effect = _guiEffects.GetItem(_guiEffectPrefab, count);
					effect.Title.text = LocalizationManager.Instance.GetTranslation("initiativeBuff");
					effect.Value.text = string.Format("{0}", initiative);
					count++;
				}
			}
			if (_skill.StatusEffects.Count > 0)
			{
				// Each distinct status name gets one row with an empty value, in first-seen order.
				var effectNames = new List<string>();
				foreach (var status in _skill.StatusEffects)
				{
					if (!effectNames.Contains(status.effectName))
					{ 
						effectNames.Add(status.effectName);
					}
				}
				foreach (var name in effectNames)
				{
					var effect = _guiEffects.GetItem(_guiEffectPrefab, count);
					effect.Title.text = LocalizationManager.Instance.GetTranslation(name);
					effect.Value.text = string.Empty;
					count++;
				}
			}
			// Hides rows left over from an earlier hint that had more effects.
			for (var i = count; i < _guiEffects.Count; i++)
			{
				_guiEffects[i].gameObject.SetActive(false);
			}
			// Grid height is count cells plus the grid padding: 3 rows of 40 with padding 10 and
			// 10 give 140. The popup gets that plus the Padding top and bottom, and the grid is
			// inset from the top by Padding.top.
			var sizeY = _grid.cellSize.y * count + _grid.padding.top + _grid.padding.bottom;
			_popupTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sizeY + Padding.top + Padding.bottom);
			_gridTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, Padding.top, sizeY);
		}

		/// <summary>
		/// Starts from the target's position, lifts it for the main upgrade, and converts the popup
		/// size to pixels. The pivot splits that size into the extent before and after the anchor
		/// point, and these give the overhang past each screen edge.
		/// </summary>
		public Vector3 GetPosition(RectTransform rTransf, RectTransform targetTr, bool isMain)
		{
			var pos = targetTr.position;
			if (isMain)
			{
				// Lifts by 30% of the target's height in pixels, so a height of 100 at scale 1.5
				// gives 45.
				pos += new Vector3(0f, targetTr.rect.height * 0.3f * _canvasScale.y);
			}
			// The popup's size is in canvas units; the positions are in pixels.
			var size = new Vector3(rTransf.rect.width * _canvasScale.x, rTransf.rect.height * _canvasScale.y);
			var frontPivot = new Vector3(size.x * rTransf.pivot.x, size.y * rTransf.pivot.y);
			// The extent to the right of and above the pivot.
			var backPivot = size - frontPivot;
			var frontMin = pos - frontPivot;
			// A negative x here is how many pixels the popup runs past the right edge of the
			// screen.
			var backMax = _maxPosition - pos - backPivot;
			// Only the horizontal position is clamped. For example, 400 pixels wide with pivot 0.5
			// at x 100 gives a left overhang of -100, which moves x to 200.
			if (frontMin.x < 0)
			{
				// The left edge is checked first, so a popup wider than the screen is aligned to
				// the left edge.
				pos.x -= frontMin.x;
			}
			else if (backMax.x < 0)
			{
				pos.x += backMax.x;
			}
			return pos;
		}
	}
}
