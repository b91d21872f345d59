/*
 * Lets the player choose a character and hands the pick on to the name entry screen. Show picks
 * the starting character and initializes the carousel list. The list's callback,
 * OnSelectionListDragging, updates the shown character, its stats and attack icons, and raises
 * SelectedChanged. Continue opens the name screen with OnConfirm, which stores the name and main
 * character and then leaves through the same navigation as Back. Both buttons do nothing while the
 * list is animating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
	public class GuiCharacterSelectionScreen : GuiScreen<GuiCharacterSelectionScreen>
	{

		[SerializeField]
		private GuiCharacterSelectionList _selectionList;

		public TextMeshProUGUI Power;
		public TextMeshProUGUI Speed;
		public TextMeshProUGUI Toughness;

		public TextMeshProUGUI CharDescription;
		public TextMeshProUGUI MainAttackTitle;
		public TextMeshProUGUI SpecialAttackTitle;

		public Button MainAttackButton;
		public Button SpecialAttackButton;

		public Button ContinueButton;
		public Button BackButton;

		public GuiSpellHintScreen Hint;

		private CharSprites _currentSprites;
		private sCharacter _currentCharacter;
		private List<sCharacter> _characters;

		public event Action<sCharacter> SelectedChanged;

		/// <summary>
		/// Attack sprites and spell ids per character, looked up by CharacterId; an entry missing
		/// for a character is created and appended the first time that character is viewed.
		/// </summary>
		[SerializeField]
		private List<CharSprites> _charSprites = new List<CharSprites>();

		protected override void Awake()
		{
			base.Awake();

			ContinueButton.onClick.AddListener(OnContinueButton);
			BackButton.onClick.AddListener(OnBackButton);
			MainAttackButton.onClick.AddListener(OnMainAttackClick);
			SpecialAttackButton.onClick.AddListener(OnSpecialAttackClick);
		}

		private void OnMainAttackClick()
		{
			// Depends on _currentSprites, which is set only once OnSelectionListDragging has run
			// for some character.
			sMagicItem spell = Singleton<SpellsManager>.Instance.GetSpell(_currentSprites.MainId);
			Hint.Show(Singleton<CombatManager>.Instance.CurrentCharacter, spell, MainAttackButton.transform as RectTransform, true);
		}

		private void OnSpecialAttackClick()
		{
			sMagicItem spell = Singleton<SpellsManager>.Instance.GetSpell(_currentSprites.SpecialId);
			Hint.Show(Singleton<CombatManager>.Instance.CurrentCharacter, spell, SpecialAttackButton.transform as RectTransform, true);
		}

		private void OnBackButton()
		{
			if (_selectionList.IsPlaying)
			{
				return;
			}

			Singleton<GuiEnterNameScreen>.Instance.Hide();

			// Back leads to the missions screen in the menu scene and elsewhere clears the mission
			// manager's current screen.
			if (GameManager.IsCurrentScene("menuScene"))
			{
				Singleton<GuiMenuManager>.Instance.CurrentScreen = Singleton<GuiMissionsScreen>.Instance;
			}
			else
			{
					Singleton<GuiMissionManager>.Instance.CurrentScreen = null;
			}
		}

		private void OnContinueButton()
		{
			if (_selectionList.IsPlaying)
			{
				return;
			}

			Singleton<GuiEnterNameScreen>.Instance.Show(_currentCharacter, OnConfirm);
			// This screen hides itself once the name screen is shown; OnBackButton later hides the
			// name screen again.
			Hide();
		}

		private void OnConfirm(string newName)
		{
			Singleton<PlayerManager>.Instance.PlayerName = newName;

			Singleton<PlayerManager>.Instance.SetMainCharacter(_currentCharacter.dataId);
			// Leaves with the same navigation as the Back button, which returns early if the list
			// is still animating.
			OnBackButton();
					
		}

		protected override void OnShow()
		{
			string mainCharacterId = Singleton<PlayerManager>.Instance.MainCharacter.dataId;
			Show(mainCharacterId);
		}

		public void Show(string characterId)
		{
			screenRoot.SetActive(true);

			_characters = Singleton<CharacterManager>.Instance.GetPossiblePlayerCharacters();	
			// Until the tutorial is fully finished, a random character starts and the list plays
			// one move at once, so the shown character shifts by one when that animation calls
			// ListAnimationFinished.
			if (!Singleton<BAT.Tutorial.TutorialManager>.Instance.IsHardFinished)				//starting game 1st time
			{
				_currentCharacter = _characters.Random();
				_selectionList.Init(_characters, _currentCharacter.dataId, OnSelectionListDragging);
				_selectionList.PlayAnimation();
			}
			else																							//changing character
			{
				_currentCharacter = _characters.FirstOrDefault(x => x.dataId == characterId);
				if (_currentCharacter != null)                                                     //if this won't pass - we will stay on 'our' starting character
				{
					_selectionList.Init(_characters, _currentCharacter.dataId, OnSelectionListDragging);
				}
			}
		}

		private void OnSelectionListDragging(int currentIndex)
		{
			_currentCharacter = _characters[currentIndex];
			// Applies the upgrade PlayerLevelsManager returns for this character before its Power,
			// initiative and Toughness are read.
			_currentCharacter.Upgrade(Singleton<PlayerLevelsManager>.Instance.GetCurrentUpgrade(_currentCharacter.dataId, 1));

			string charId = _currentCharacter.dataId;
			CharDescription.text = Singleton<LocalizationManager>.Instance.GetDescriptionTranslation(charId);

			Power.text = LocalizationManager.FormatFloat(_currentCharacter.Power);
			Speed.text = _currentCharacter.initiative.ToString();
			Toughness.text = LocalizationManager.FormatFloat(_currentCharacter.Toughness);

			//we could extract sprites finding in List<CharSprites>
			//in Start() but _currentSprites could become null then, until ShowScreen() is called
			{
				_currentSprites = _charSprites.FirstOrDefault(x => x.CharacterId == charId);
				if (_currentSprites == null)
				{
					// A new entry takes the first of the character's spells and its attackSpell,
					// so spells must not be empty, because First throws on an empty list.
					_currentSprites = new CharSprites(charId,
						_currentCharacter.spells.First(),
						_currentCharacter.attackSpell);

					_charSprites.Add(_currentSprites);
				}

				// Null sprites leave the button's previous image in place.
				if (_currentSprites.MainSprite != null)
				{
					MainAttackButton.image.sprite = _currentSprites.MainSprite;
				}

				if (_currentSprites.SpecialSprite != null)
				{
					SpecialAttackButton.image.sprite = _currentSprites.SpecialSprite;
				}

				MainAttackTitle.text = Singleton<LocalizationManager>.Instance.GetTranslation(_currentCharacter.attackSpell);
				SpecialAttackTitle.text = Singleton<LocalizationManager>.Instance.GetTranslation(_currentSprites.SpecialId);
			}

			if (SelectedChanged != null)
			{
				SelectedChanged(_currentCharacter);
			}
		}
	}
}
