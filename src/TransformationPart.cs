/*
 * Runs an encounter step that turns living enemy characters into other views. StartPart collects
 * each living enemy that has a matching link and a loadable prefab, then Update splits Duration
 * into a teleport-out half and a teleport-in half by switching TransState. Each change of
 * TransState resets every character's timer and state, raises TransformationStateChanged and plays
 * a sound, and entering In swaps each character's view. Once the full duration has passed, the
 * white fill is cleared and the part is marked finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BAT
{
	public class TransformationPart : EncounterPart
	{
		public class CharAnimData
		{
			public BattleCharacter BCharacter;
			public BattleCharacter NewView;
			public float startTime;
			public TypeOfPartState State;
			public bool inPlayed;
			public bool outPlayed;
		}

		public enum TranformationState
		{
			None,
			Out,
			In
		}
		private TranformationState transState;
		public sTransformation sData { get; set; }
		public TranformationState TransState {
			get { return transState; }
			set
			{
				// Assigning the same state again does nothing, so Update can set it every frame
				// while the reset, the event and the sound happen once per change.
				if(transState == value)
				{
					return;
				}
				transState = value;
				OnTeleportStateChanged();
				if(transState == TranformationState.In)
				{
					Singleton<GameSoundManager>.Instance.PlayClip(teleportInAnimState, TypeOfSound.sfx);
				}else if(transState == TranformationState.Out)
				{
					Singleton<GameSoundManager>.Instance.PlayClip(teleportOutAnimState, TypeOfSound.sfx);
				}
			}
		}

		public event Action<TransformationPart, TranformationState> TransformationStateChanged;

		private void OnTeleportStateChanged()
		{
			float time = UnityEngine.Time.time;
			switch(transState)
			{
				case TranformationState.Out:
					for(int i = 0; i < charsData.Count; ++i)
					{
						CharAnimData charD = charsData[i];
						charD.startTime = time;
						charD.State = TypeOfPartState.idle;
					}
					break;
				case TranformationState.In:
					for(int i = 0; i < charsData.Count; ++i)
					{
						CharAnimData charD = charsData[i];
						charD.startTime = time;
						charD.State = TypeOfPartState.idle;
						// The view swap happens at the start of the second half, between the out
						// and in animations.
						charD.BCharacter.Transfromation(charD.NewView);
					}
					break;
			}
			if(TransformationStateChanged != null)
			{
				TransformationStateChanged(this, transState);
			}
		}

		// The part is added with AddComponent, so only this initialiser sets it: a teleport out and in.
		public float Duration = 1.5f;

		private List<CharAnimData> charsData = new List<CharAnimData>();
		private float startTime;
		private float teleportDuration;

		private const string teleportInAnimState = "TeleportIn";
		private const string teleportOutAnimState = "TeleportOut";

		protected void InitCharactersData(List<BattleCharacter> battleCharacters)
		{
			foreach(BattleCharacter battleCharacter in battleCharacters)
			{
				if(!battleCharacter.IsAlive) continue;
				// Only the first link for a character's DataId is used; characters with no link,
				// an empty target view or no prefab found are skipped.
				sTranfromationLink link = sData.transformations.FirstOrDefault(x => x.characterId == battleCharacter.DataId);
				if(link == null || string.IsNullOrEmpty(link.targetViewId)) continue;

				BattleCharacter newViewPrefab = Parent.GetCharacterPrefab(link.targetViewId);
				if(newViewPrefab == null) continue;

				CharAnimData charData = new CharAnimData();
				charData.BCharacter = battleCharacter;
				charData.NewView = newViewPrefab;
				charData.startTime = UnityEngine.Time.time;
				charsData.Add(charData);
			}
		}

		public override void Init()
		{
			if(IsInited)
			{
				return;
			}
			// Without data, or with no transformations, the part stays uninitialised.
			if(sData == null || sData.transformations.Count == 0)
			{
				return;
			}
			IsInited = true;
		}

		public override void StartPart()
		{
			Battlefield enemyField = Parent.EnemyField;
			InitCharactersData(enemyField.BattleCommand);
			startTime = UnityEngine.Time.time;
			State = TypeOfPartState.inProgress;
		}

		void Update()
		{
			if(State != TypeOfPartState.inProgress)
			{
				return;
			}
			float time = UnityEngine.Time.time;

			// With Duration 1.5 and a start at 10 s, out runs until 10.75, in runs from 10.75
			// through 11.5, and after 11.5 the part finishes.
			float halfDuration = Duration * 0.5f;
			float teleportInStartTime = startTime + halfDuration;
			if(time < teleportInStartTime)
			{
				TransState = TranformationState.Out;
				for(int i = 0; i < charsData.Count; ++i)
				{
					UpdateAnimation(charsData[i], time, halfDuration, teleportOutAnimState);
				}
			}else if(time > startTime + Duration)
			{
				foreach(CharAnimData charData in charsData)
				{
					charData.BCharacter.WhiteSetter.SetWhite(0.0f);
				}
				State = TypeOfPartState.finished;
			}else
			{
				TransState = TranformationState.In;
				for(int i = 0; i < charsData.Count; ++i)
				{
					UpdateAnimation(charsData[i], time, halfDuration, teleportInAnimState);
				}
			}
		}

		private void UpdateAnimation(CharAnimData charD, float currentTime, float duration, string animationName)
		{
			if(currentTime < charD.startTime)
			{
				return;
			}
			// The idle state set on each phase change makes the animation start only once per
			// phase; later frames only check whether the phase time has passed.
			if(charD.State == TypeOfPartState.idle)
			{
				charD.BCharacter.Animator.Play(animationName);
				charD.BCharacter.Animator.enabled = true;
				charD.BCharacter.OnTeleportFinished();
				charD.State = TypeOfPartState.inProgress;
			}
			if(currentTime > charD.startTime + duration)
			{
				charD.State = TypeOfPartState.finished;
			}
		}
	}
}
