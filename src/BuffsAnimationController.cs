namespace BAT
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Plays positive then negative effect animations per surviving character and calls the stored
	/// callback once every queued character has finished.
	/// </summary>
	public class BuffsAnimationController : Singleton<BuffsAnimationController>
	{
		// Fields
		public BAT.BuffsAnimationPool PositivePool;
		public BAT.BuffsAnimationPool NegativePool;
		private System.Action callback;
		private readonly System.Collections.Generic.List<BAT.BuffsBattleAnimation> activeAnimations;
		private System.Collections.Generic.List<BAT.BuffsAnimationController.AnimData> animDatas;
		private readonly System.Collections.Generic.Dictionary<string, string> localizations;

		// Methods
		public BuffsAnimationController()
		{
			this.activeAnimations = new System.Collections.Generic.List<BuffsBattleAnimation>();
			this.animDatas = new System.Collections.Generic.List<BAT.BuffsAnimationController.AnimData>();
			this.localizations = new System.Collections.Generic.Dictionary<string, string>();
		}

		/// <summary>
		/// Caches each translation on first lookup, so a key is asked of the localization manager
		/// only once for this controller's lifetime.
		/// </summary>
		public string GetTranslation(string key)
		{
			if (this.localizations.ContainsKey(key))
			{
				return this.localizations[key];
			}

			string translation = Singleton<LocalizationManager>.Instance.GetTranslation(key);
			this.localizations.Add(key, translation);
			return translation;
		}

		/// <summary>
		/// Walks backwards so RemoveAt does not shift entries not yet visited. The reclaimed
		/// animations' entries go with them.
		/// </summary>
		private void RemoveOld()
		{
			for (int index = this.activeAnimations.Count - 1; index >= 0; index--)
			{
				BAT.BuffsBattleAnimation animation = this.activeAnimations[index];
				animation.StateChanged -= this.OnAnimStateChanged;
				if (animation.IsPositive)
				{
					this.PositivePool.ReturnToPool(animation);
				}
				else
				{
					this.NegativePool.ReturnToPool(animation);
				}

				this.activeAnimations.RemoveAt(index);
			}

			this.animDatas.Clear();
		}

		public void Animate(BAT.TotalAttackResult result, System.Action animatedCallback)
		{
			// Replaced on every call, so only the latest caller is notified.
			this.callback = animatedCallback;
			this.RemoveOld();
			for (int index = 0; index < result.charResults.Count; index++)
			{
				BAT.CharacterAttackResult charResult = result.charResults[index];
				// Characters at zero health or with no applied effects get no animation.
				if (charResult.ResultHealh == 0 || charResult.BuffsApplied.Count == 0)
				{
					continue;
				}

				// Damage-over-time, status effects and the default buff type are never animated
				// here.
				List<AppliedEffect> positive = charResult.BuffsApplied.Where(x => x.IsPositive && x.BuffType != AI.TypeOfBuff.dot && x.BuffType != AI.TypeOfBuff.none && x.BuffType != AI.TypeOfBuff.statusEffect).ToList();
				List<AppliedEffect> negative = charResult.BuffsApplied.Where(x => !x.IsPositive && x.BuffType != AI.TypeOfBuff.dot && x.BuffType != AI.TypeOfBuff.none && x.BuffType != AI.TypeOfBuff.statusEffect).ToList();
				if (positive.Count == 0 && negative.Count == 0)
				{
					continue;
				}

				BAT.BattleCharacter character = charResult.Character;
				BAT.BuffsAnimationController.AnimData animData = new BAT.BuffsAnimationController.AnimData();
				animData.character = character;
				animData.positive = positive;
				animData.negative = negative;
				// Finished animations find their entry by this id, so two results for the same
				// character would share one lookup and the first match wins.
				animData.charInstanceId = character.InstanceId;
				this.animDatas.Add(animData);

				System.Collections.Generic.List<BAT.AppliedEffect> effects;
				BAT.BuffsBattleAnimation animation;
				// Positive effects play first; negatives start only when the positive animation
				// finishes, unless there are no positives.
				if (positive.Count != 0)
				{
					animation = this.PositivePool.GetObject();
					effects = positive;
				}
				else
				{
					animation = this.NegativePool.GetObject();
					effects = negative;
				}

				animation.CharacterId = character.InstanceId;
				animation.StateChanged += this.OnAnimStateChanged;
				this.activeAnimations.Add(animation);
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

			// Fires the callback at once when no character qualified.
			this.CheckFinish();
		}

		private void OnAnimStateChanged(BAT.BuffsBattleAnimation anim, BAT.TypeOfPartState state)
		{
			if (state != BAT.TypeOfPartState.finished)
			{
				return;
			}

			// Unsubscribed before returning to the pool so a reused instance does not call this
			// handler twice.
			anim.StateChanged -= this.OnAnimStateChanged;
			this.activeAnimations.Remove(anim);
			string charInstanceId = anim.CharacterId;
			if (anim.IsPositive)
			{
				this.PositivePool.ReturnToPool(anim);
				AnimData animData = this.animDatas.FirstOrDefault(x => x.charInstanceId == charInstanceId);
				// Without negative effects the character is done; otherwise the negative animation
				// is started at the character's transform position.
				if (animData.negative.Count == 0)
				{
					this.animDatas.Remove(animData);
					this.CheckFinish();
				}
				else
				{
					BAT.BuffsBattleAnimation negativeAnimation = this.NegativePool.GetObject();
					negativeAnimation.CharacterId = animData.charInstanceId;
					negativeAnimation.StateChanged += this.OnAnimStateChanged;
					this.activeAnimations.Add(negativeAnimation);
					negativeAnimation.transform.position = animData.character.Transf.position;
					negativeAnimation.ShowAnimation(animData.negative, animData.character.Renderer.sortingLayerName, animData.character.Renderer.sortingOrder);
				}
			}
			else
			{
				// A negative animation is always the last one for its character, so its entry is
				// removed.
				this.NegativePool.ReturnToPool(anim);
				AnimData animData = this.animDatas.FirstOrDefault(x => x.charInstanceId == charInstanceId);
				this.animDatas.Remove(animData);
				this.CheckFinish();
			}
		}

		private void CheckFinish()
		{
			// Runs the callback whenever the pending list empties, including after the last
			// finished animation.
			if (this.animDatas.Count == 0 && this.callback != null)
			{
				this.callback();
			}
		}

		private class AnimData
		{
			public string charInstanceId;
			public BAT.BattleCharacter character;
			public System.Collections.Generic.List<BAT.AppliedEffect> negative;
			public System.Collections.Generic.List<BAT.AppliedEffect> positive;
		}
	}
}
