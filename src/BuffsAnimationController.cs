/*
 * Plays buff and debuff pop-up animations over characters after an attack, then calls a completion
 * callback once every character's animations are done. Animate clears what the last call left,
 * builds one entry per character that has visible effects, and starts that character's positive
 * animation, or its negative one if there are no positives. When a positive animation finishes,
 * the handler starts the queued negative animation for the same character. An entry is removed
 * when its character's last animation ends, and the callback fires once the list of entries is
 * empty.
 */
namespace BAT
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public class BuffsAnimationController : Singleton<BuffsAnimationController>
	{
		public BuffsAnimationPool PositivePool;
		public BuffsAnimationPool NegativePool;
		/// <summary>
		/// Invoked from CheckFinish whenever no entries remain; Animate replaces it on each call.
		/// </summary>
		private Action callback;
		private readonly List<BuffsBattleAnimation> activeAnimations;
		/// <summary>
		/// One entry per character still animating; an empty list means the batch is done.
		/// </summary>
		private List<AnimData> animDatas;
		private readonly Dictionary<string, string> localizations;

		public BuffsAnimationController()
		{
			activeAnimations = new List<BuffsBattleAnimation>();
			animDatas = new List<AnimData>();
			localizations = new Dictionary<string, string>();
		}

		/// <summary>
		/// Asks the localization manager only the first time a key is requested; later calls return
		/// the cached string.
		/// </summary>
		public string GetTranslation(string key)
		{
			if (localizations.ContainsKey(key))
			{
				return localizations[key];
			}

			string translation = Singleton<LocalizationManager>.Instance.GetTranslation(key);
			localizations.Add(key, translation);
			return translation;
		}

		/// <summary>
		/// Walks backwards so RemoveAt does not shift entries not yet visited. The reclaimed
		/// animations' entries go with them.
		/// </summary>
		private void RemoveOld()
		{
			for (int index = activeAnimations.Count - 1; index >= 0; index--)
			{
				BuffsBattleAnimation animation = activeAnimations[index];
				animation.StateChanged -= OnAnimStateChanged;
				if (animation.IsPositive)
				{
					PositivePool.ReturnToPool(animation);
				}
				else
				{
					NegativePool.ReturnToPool(animation);
				}

				activeAnimations.RemoveAt(index);
			}

			animDatas.Clear();
		}

		/// <summary>
		/// Calling this again before the last batch ends reclaims the running animations without
		/// invoking the old callback.
		/// </summary>
		public void Animate(TotalAttackResult result, Action animatedCallback)
		{
			callback = animatedCallback;
			RemoveOld();
			for (int index = 0; index < result.charResults.Count; index++)
			{
				CharacterAttackResult charResult = result.charResults[index];
				// Characters with zero resulting health get no pop-ups.
				if (charResult.ResultHealh == 0 || charResult.BuffsApplied.Count == 0)
				{
					continue;
				}

				// Damage-over-time, untyped and status effects are left out of both lists.
				List<AppliedEffect> positive = charResult.BuffsApplied.Where(x => x.IsPositive && x.BuffType != AI.TypeOfBuff.dot && x.BuffType != AI.TypeOfBuff.none && x.BuffType != AI.TypeOfBuff.statusEffect).ToList();
				List<AppliedEffect> negative = charResult.BuffsApplied.Where(x => !x.IsPositive && x.BuffType != AI.TypeOfBuff.dot && x.BuffType != AI.TypeOfBuff.none && x.BuffType != AI.TypeOfBuff.statusEffect).ToList();
				if (positive.Count == 0 && negative.Count == 0)
				{
					continue;
				}

				BattleCharacter character = charResult.Character;
				AnimData animData = new AnimData();
				animData.character = character;
				animData.positive = positive;
				animData.negative = negative;
				animData.charInstanceId = character.InstanceId;
				animDatas.Add(animData);

				List<AppliedEffect> effects;
				BuffsBattleAnimation animation;
				// A character with both kinds shows positives first; negatives wait for the
				// finished event.
				if (positive.Count != 0)
				{
					animation = PositivePool.GetObject();
					effects = positive;
				}
				else
				{
					animation = NegativePool.GetObject();
					effects = negative;
				}

				animation.CharacterId = character.InstanceId;
				animation.StateChanged += OnAnimStateChanged;
				activeAnimations.Add(animation);
				switch (animation.Position)
				{
					case TypeOfStatusEffectPosition.body:
						animation.transform.position = character.Body.position;
						break;
					case TypeOfStatusEffectPosition.head:
						animation.transform.position = character.Head.position;
						break;
					default:
						animation.transform.position = character.Transf.position;
						break;
				}

				animation.ShowAnimation(effects, character.Renderer.sortingLayerName, character.Renderer.sortingOrder);
			}

			// If no character qualified, the callback runs here right away.
			CheckFinish();
		}

		private void OnAnimStateChanged(BuffsBattleAnimation anim, TypeOfPartState state)
		{
			if (state != TypeOfPartState.finished)
			{
				return;
			}

			anim.StateChanged -= OnAnimStateChanged;
			activeAnimations.Remove(anim);
			string charInstanceId = anim.CharacterId;
			if (anim.IsPositive)
			{
				PositivePool.ReturnToPool(anim);
				AnimData animData = animDatas.FirstOrDefault(x => x.charInstanceId == charInstanceId);
				// Entries are matched by instance id; with duplicate ids the first entry is taken.
				if (animData.negative.Count == 0)
				{
					animDatas.Remove(animData);
					CheckFinish();
				}
				else
				{
					BuffsBattleAnimation negativeAnimation = NegativePool.GetObject();
					negativeAnimation.CharacterId = animData.charInstanceId;
					negativeAnimation.StateChanged += OnAnimStateChanged;
					activeAnimations.Add(negativeAnimation);
					// The follow-up animation is always placed at the character's root transform,
					// whatever its Position setting.
					negativeAnimation.transform.position = animData.character.Transf.position;
					negativeAnimation.ShowAnimation(animData.negative, animData.character.Renderer.sortingLayerName, animData.character.Renderer.sortingOrder);
				}
			}
			else
			{
				NegativePool.ReturnToPool(anim);
				AnimData animData = animDatas.FirstOrDefault(x => x.charInstanceId == charInstanceId);
				animDatas.Remove(animData);
				CheckFinish();
			}
		}

		/// <summary>
		/// Fires every time it runs with no entries and a callback set, so it is not limited to one
		/// call per batch.
		/// </summary>
		private void CheckFinish()
		{
			if (animDatas.Count == 0 && callback != null)
			{
				callback();
			}
		}

		private class AnimData
		{
			public string charInstanceId;
			public BattleCharacter character;
			public List<AppliedEffect> negative;
			public List<AppliedEffect> positive;
		}
	}
}
