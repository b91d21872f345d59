/*
 * Runs the pre-mission briefing screen. It fills in the selected mission's title, energy cost,
 * description and reward list, and builds a four-slot party from the mission's party rules, the
 * player's saved command, friends' characters and random character ids. Three views share the
 * screen: briefing, command selection and the consumable shop. Two toggles in one ToggleGroup
 * choose between them, and the screen falls back to briefing when none is on. Command and briefing
 * slot buttons are paired by position, and the click handlers update both. SetCommandData writes
 * the chosen slots back to PlayerManager before the back and play buttons save user data.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using System.Linq;
using System;
using UnityEngine.Events;
using Random = UnityEngine.Random;
using BAT;
using BAT.Tutorial;

namespace BAT
{
    public class GuiSelectCommandScreen : GuiScreen<GuiSelectCommandScreen>
    {
        public int UsedAmount = 12;
        /// <summary>
        /// Upper limit on how many entries of FriendsData are offered in the pool; a shorter friend
        /// list lowers it further.
        /// </summary>
        public int FriendAmount = 10;
        /// <summary>
        /// Number of random character ids requested, and also the poolCount at which the random
        /// pass stops creating buttons; friend entries count towards it.
        /// </summary>
        public int TotalAmount = 30;

        public bool IsTutorial;
        public GuiCharButton charPrefab;
        public GameObject BriefingModeRoot;
        public GameObject SelectCommandRoot;
	    public TextMeshProUGUI MissionEnergyCost;
	    public GuiBriefingRewardItem RewardItemPrefab;
	    public TextMeshProUGUI MissionTitle;
        public TextMeshProUGUI DescriptionText;
        public Image DescriptionIcon;
        public GuiConsumableShop ShopPopup;
        public GuiSpellInfoPopup SpellInfoPopup;
      	public Toggle CommandModeToggle;
        public Toggle ConsShopToggle;
    	public Button PlayButton;
        public Button BackButton;
        /// <summary>
        /// Slot buttons of the command-selection view, gathered in Awake; index equals slot
        /// position 0 to 3.
        /// </summary>
        GuiCommandCharButton[] commandCharacters;
        /// <summary>
        /// Briefing-view twins of commandCharacters, paired by the same index.
        /// </summary>
        GuiCommandCharButton[] briefingCharacters;
        /// <summary>
        /// Reusable pool buttons; they are added through GetOrCreateCharButton and hidden rather
        /// than removed when not needed.
        /// </summary>
        private List<GuiCharButton> poolCharacters = new List<GuiCharButton>();
        /// <summary>
        /// Reusable reward rows, handed out by GetGuiRewardItem and hidden when surplus.
        /// </summary>
        List<GuiBriefingRewardItem> missionRewardItems = new List<GuiBriefingRewardItem>();
        
        public Sprite SoftIcon;
        public Sprite HardIcon;
        public Sprite BoosterIcon;
        public Sprite ExpIcon;

        /// <summary>
        /// Taken from CommandModeToggle; CheckAllToggles asks it whether any toggle is still on.
        /// </summary>
        private ToggleGroup toggleGroup;

		/// <summary>
		/// Wires the listeners and numbers the slots. Each root must hold at least four
		/// GuiCommandCharButton components, inactive ones included because of the true argument, or
		/// the loop throws an index error.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			this.CommandModeToggle.onValueChanged.AddListener(this.OnCommandModeToggle);
            this.ConsShopToggle.onValueChanged.AddListener(this.OnConsShopToggle);
            this.BackButton.onClick.AddListener(this.OnBackButton);
            this.PlayButton.onClick.AddListener(this.OnPlayButton);

            toggleGroup = CommandModeToggle.group;

			commandCharacters = SelectCommandRoot.GetComponentsInChildren<GuiCommandCharButton>(true);
			briefingCharacters = BriefingModeRoot.GetComponentsInChildren<GuiCommandCharButton>(true);
			for (int i = 0; i < 4; i++)
            {
                commandCharacters[i].Position = i;
                briefingCharacters[i].Position = i;
            }
		}

	    /// <summary>
	    /// Opening the shop hides both other views and finishes the ConsumableShop soft tutorial
	    /// step. Closing it defers to CheckAllToggles.
	    /// </summary>
	    private void OnConsShopToggle(bool isOn)
	    {
		    if (isOn)
		    {
			    this.BriefingModeRoot.SetActive(false);
			    this.ShopPopup.gameObject.SetActive(true);
			    this.SelectCommandRoot.SetActive(false);

			    TutorialManager.Instance.FinishSoftStep(TypeOfSoftTutStep.ConsumableShop);
		    }
		    else
		    {
			    CheckAllToggles();
		    }
	    }

        /// <summary>
        /// Command mode also hides the currency panel, which CheckAllToggles and OnBackButton turn
        /// back on.
        /// </summary>
        private void OnCommandModeToggle(bool isOn)
        {
	        if (isOn)
	        {
		        this.BriefingModeRoot.SetActive(false);
		        this.ShopPopup.gameObject.SetActive(false);
		        this.SelectCommandRoot.SetActive(true);
		        GuiMenuManager.Instance.CurrencyPanel.SetActive(false);
	        }
	        else
	        {
		        CheckAllToggles();
	        }
        }

        private void CheckAllToggles()
        {
	        // Returns while any toggle in the group is on, so an off event from one toggle doesn't
	        // replace the view another toggle has just opened; only with all off does briefing
	        // come back.
	        if(toggleGroup.AnyTogglesOn())
		        return;
	        
	        this.BriefingModeRoot.SetActive(true);
	        this.ShopPopup.gameObject.SetActive(false);
	        this.SelectCommandRoot.SetActive(false);
	        GuiMenuManager.Instance.CurrencyPanel.SetActive(true);
        }
        
        /// <summary>
        /// Back steps out one level. An open shop or command view is closed first, because setting
        /// isOn to false fires its listener, which ends in CheckAllToggles. Only from briefing does
        /// it go to the missions screen, saving the slots through SetCommandData and then pushing
        /// user data.
        /// </summary>
        private void OnBackButton()
        {
            if (ConsShopToggle.isOn)
            {
                ConsShopToggle.isOn = false;
                return;
            }
            
            if(CommandModeToggle.isOn)
            {
	            CommandModeToggle.isOn = false;
	            return;
            }
            
            GuiMenuManager.Instance.CurrencyPanel.SetActive(true);
            GuiControlPanel.Instance.Show();
        	GuiMenuManager.Instance.CurrentScreen = GuiMissionsScreen.Instance;
            this.SetCommandData();
            PlayerManager.Instance.UpdateUserData();
        }
        
        protected override void OnShow()
		{
			sMission mission = MissionManager.Instance.SelectedMission;
			// Switching the toggles off fires their listeners only if one was on, and that
			// listener then restores the briefing view.
			this.CommandModeToggle.isOn = false;
            this.ConsShopToggle.isOn = false;
            this.MissionTitle.text = LocalizationManager.Instance.GetTranslation(mission.missionId);
            this.MissionEnergyCost.text = mission.energyCost.ToString();
            this.InitDescription(mission);
            this.InitCharactersList(mission);
            this.InitMissionReward(mission);
            ShopPopup.ConfirmPopup.Hide();

            // At most one soft tutorial opens per show: ConsumableShop is tried only when the
            // FourthCommandSlot call returns false.
            if (TutorialManager.Instance.ActivateSoftStep(TypeOfSoftTutStep.FourthCommandSlot))
            {
		        var softScreen = TutorialMenuManager.Instance.GetSoftScreen(TypeOfSoftTutStep.FourthCommandSlot, 0);
		        softScreen.Show();
            }
            else if (TutorialManager.Instance.ActivateSoftStep(TypeOfSoftTutStep.ConsumableShop))
            {
	            var softScreen = TutorialMenuManager.Instance.GetSoftScreen(TypeOfSoftTutStep.ConsumableShop, 0);
	            softScreen.Show();
            }
		}
        
		/// <summary>
		/// Sizes the text rect to its preferred height from the parent's top edge. It then puts the
		/// parent's pivot at the top and gives the parent the same height, so the container grows
		/// downward to fit the text.
		/// </summary>
		void InitDescription(sMission mission)
		{
			this.DescriptionText.text = LocalizationManager.Instance.GetDescriptionTranslation(mission.missionId);
			var rect = this.DescriptionText.rectTransform;
			rect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, this.DescriptionText.preferredHeight);
			var parent = rect.parent as RectTransform;
			parent.pivot = new Vector2(parent.pivot.x, 1);
			parent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, this.DescriptionText.preferredHeight);
			// The icon keeps whatever sprite it had when descriptionIcon is empty or the lookup
			// returns null, yet its parent is shown either way.
			if (!String.IsNullOrEmpty(mission.descriptionIcon))
			{
				Sprite sprite = ResourcesManager.Instance.GetSprite(mission.descriptionIcon, null);
				if (sprite != null)
				{
					this.DescriptionIcon.sprite = sprite;
				}
			}
			this.DescriptionIcon.transform.parent.gameObject.SetActive(true);
		}

        /// <summary>
        /// Hands out reward rows in order from index 0. The rows cover each listed reward with a
        /// nonzero quantity and a handled type, then one booster row, and every pooled row left
        /// over is hidden. A missionType that doesn't parse is treated as dungeon.
        /// </summary>
        void InitMissionReward(sMission mission)
        {
            int index = 0;
            TypeOfMission type;
            if (!mission.missionType.TryParseToEnum<TypeOfMission>(out type, true))
            {
                type = TypeOfMission.dungeon;
            }
            GuiBriefingRewardItem.GuiTypeOfReward gType = GuiBriefingRewardItem.GuiTypeOfReward.other; 
            
            foreach(sRewardItem item in mission.reward)
            {
                // Zero quantities, unparsable reward types and types without a case are skipped
                // without taking a row, so index stays put.
                if (item.quantity == 0)
                    continue;
                if (!item.rewardType.TryParseToEnum<TypeOfReward>(out TypeOfReward rewardType, true))
                    continue;
                Sprite icon = null;
                switch(rewardType)
                {
                    case TypeOfReward.soft:
                        icon = SoftIcon;
                        break;
                    case TypeOfReward.hard:
                        icon = HardIcon;
                        break;
                    case TypeOfReward.equipment:
                        icon = ResourcesManager.Instance.GetEquipSprite(item.item, PlayerManager.Instance.MainCharacter.charClass);
                        gType = GuiBriefingRewardItem.GuiTypeOfReward.equip;
                        break;
                    case TypeOfReward.questItem:
                        // Quest items are shown only while the mission is not completed.
                        if (mission.IsCompleted)
                            continue;
                        gType = GuiBriefingRewardItem.GuiTypeOfReward.equip;
                        icon = ResourcesManager.Instance.GetObject<Sprite>(item.item, "QuestItems/");
                        break;
                    default:
                        continue;
                }
                var missionRewardItem = GetGuiRewardItem(index);
                missionRewardItem.gameObject.SetActive(true);
                missionRewardItem.SetData(icon, item.quantity, gType);
                index++;
            }
            
            // The booster row is shown before it's known that a booster exists. If there is none,
            // or it has no guaranteedDrop, index isn't advanced, so the final loop hides this same
            // row again.
            GuiBriefingRewardItem boosterRewardItem = GetGuiRewardItem(index);
            boosterRewardItem.gameObject.SetActive(true);
            sBooster booster = null;
            switch(type)
            {
                case TypeOfMission.dungeon:
                    booster = BoosterConfigManager.Instance.GetDungeonBoosterFromSequence();
                break;
                case TypeOfMission.daily:
                    booster = BoosterConfigManager.Instance.GetDailyBoosterFromSequence();
                break;
                default:
                    booster = BoosterConfigManager.Instance.GetQuestBoosterFromSequence();
                break;
            }
            
            if (booster != null && booster.guaranteedDrop != null)
            {
                sGuaranteedQuantity guaranteedQuantity = booster.guaranteedDrop;
                // The count is the sum of the guaranteed rarities plus the booster's own quantity,
                // e.g. 1 common + 1 rare + 0 uncommon + 0 legendary + quantity 3 shows 5.
                int boosterQuantity = guaranteedQuantity.common + guaranteedQuantity.legendary + guaranteedQuantity.rare
                    + guaranteedQuantity.uncommon;
                boosterQuantity += booster.quantity;
                boosterRewardItem.SetData(this.BoosterIcon, boosterQuantity, GuiBriefingRewardItem.GuiTypeOfReward.booster);
                index++;
            }
            
            
            for(int i = index; i < missionRewardItems.Count; i++)
            {
                missionRewardItems[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns the pooled row at index, or instantiates one beside the prefab and appends it.
        /// Callers pass consecutive indices, so the list gets no gaps.
        /// </summary>
        private GuiBriefingRewardItem GetGuiRewardItem(int index)
        {
            if(index < missionRewardItems.Count)
                return missionRewardItems[index];
            GuiBriefingRewardItem newRewardItem = RewardItemPrefab.GetInstanceSameParent<GuiBriefingRewardItem>(false);
            missionRewardItems.Add(newRewardItem);
            return newRewardItem;
        }
        
        /// <summary>
        /// Works in three passes: the four slots from the party rules, then friends' characters
        /// into the pool, then random characters, and finally any unused pool buttons are hidden.
        /// </summary>
        void InitCharactersList(sMission mission)
        {
            sPartyComposion party = mission.party;
            List<sCharacterUsage> playerCommand = PlayerManager.Instance.Command;
            string playerId = PlayerManager.Instance.PlayerId;
            List<string> charactersInCommand = new List<string>();
			for (int i = 0; i < 4; i++)
			{
				GuiCommandCharButton commandToggle = commandCharacters[i];
				GuiCommandCharButton briefingToggle = briefingCharacters[i];
                // Handlers are reassigned on each show because a locked slot clears the command
                // button's handler below.
                briefingToggle.ButtonClick = OnBriefingButtonClick;
                commandToggle.ButtonClick = OnCommandButtonClick;

				// A locked slot loses its command click handler; its briefing twin keeps its
				// handler and opens command mode.
				if(party.IsLocked(i))
				{
                    commandToggle.ButtonClick = null;
                    commandToggle.IsLocked = true;
                    briefingToggle.IsLocked = true;
					continue;
				}
                commandToggle.IsLocked = false;
                briefingToggle.IsLocked = false;

                
                sCharacterUsage usage = new sCharacterUsage();
                usage.position = i;
                // Preset slots get a freshly built usage. The player slot takes the main character
                // and the player's identity, and other presets take the party's character id with
                // a localized name. Only the player and fixed slots are marked IsFixed, which
                // stops OnPoolButtonClick from swapping them.
                if (!party.IsFree(i))
                {
                    if (party.IsPlayer(i))
                    {
                        sCharacter mainCharacter = PlayerManager.Instance.MainCharacter;
                        usage.charId = mainCharacter.dataId;
                        usage.name = PlayerManager.Instance.PlayerName;
                        usage.playerId = PlayerManager.Instance.PlayerId;
                        commandToggle.SetCharUsageInfo(usage);
                        commandToggle.IsFixed = true;
                        briefingToggle.SetCharUsageInfo(usage);
                    }
                    else if(party.IsFixed(i))
                    {
                        usage.charId = party.GetCharacterId(i).characterId;
                        usage.name = LocalizationManager.Instance.GetTranslation(usage.charId);
                        commandToggle.SetCharUsageInfo(usage);
                        commandToggle.IsFixed = true;
                        briefingToggle.SetCharUsageInfo(usage);
                    }
                    else
                    {
                        usage.charId = party.GetCharacterId(i).characterId;
                        usage.name = LocalizationManager.Instance.GetTranslation(usage.charId);
                        commandToggle.SetCharUsageInfo(usage);
                        commandToggle.IsFixed = false;
                        briefingToggle.SetCharUsageInfo(usage);
                    }
                }
				else
				{
					// In a free slot, the saved command entry at this position is reused only once
					// the hard tutorial is finished; otherwise both buttons are emptied.
					sCharacterUsage command = playerCommand.FirstOrDefault(x => x.position == i);
					if (command != null && TutorialManager.Instance.IsHardFinished)
					{
						usage = command;
						commandToggle.SetCharUsageInfo(usage);
                        commandToggle.IsFixed = false;
                        briefingToggle.SetCharUsageInfo(usage);
					}
					else
					{
	                    commandToggle.IsFixed = false;
	                    briefingToggle.IsFixed = false;
	                    commandToggle.SetCharUsageInfo(null);
                        briefingToggle.SetCharUsageInfo(null);
					}
				}

                // Collects the ids of filled slots so the random pass won't offer them again.
                if (!String.IsNullOrEmpty(usage.charId))
                    charactersInCommand.Add(usage.charId);
			}
			// Every pool button is cleared and hidden before the refill; poolCount counts how many
			// leading buttons the refill claims.
			for (int i = 0; i < poolCharacters.Count; i++)
            {
                poolCharacters[i].SetCharUsageInfo(null);
				poolCharacters[i].gameObject.SetActive(false);
				poolCharacters[i].ButtonClick = null;
            }
            int poolCount = 0;
            List<sCharacterUsage> friendsCharacter = PlayerManager.Instance.UsedCharacters;
            int maxFriendCount = FriendAmount;
            List<sFriendData> friends = PlayerManager.Instance.FriendsData;
            // The limit becomes the smaller of FriendAmount and the list size, e.g. 10 and 4
            // friends gives 4.
            if (friends.Count < maxFriendCount)
                maxFriendCount = friends.Count;
            
            for (int i = 0; i < maxFriendCount; i++)
			{
				sFriendData friend = friends[i];
                if (String.IsNullOrEmpty(friend.playerId))
                    continue;
                
				// The stored usage record is matched by both character and player id so its use
				// count carries over; without one, a new record is built with the friend's name.
				sCharacterUsage usedChar = friendsCharacter.FirstOrDefault(x => x.charId == friend.characterId && x.playerId == friend.playerId);
				
				if (usedChar == null)
				{
					usedChar = new sCharacterUsage();
					usedChar.charId = friend.characterId;
					usedChar.playerId = friend.playerId;
					usedChar.name = friend.playerName;
				}
                // If a pool button already holds this friend's character, it is reused in place
                // instead of claiming the next index.
                GuiCharButton characterExist = poolCharacters.FirstOrDefault(x => x.CharacterUsage != null && x.CharacterUsage.charId == usedChar.charId && x.CharacterUsage.playerId == usedChar.playerId);
				if (usedChar != null && characterExist != null)
				{
					if (usedChar.charId != friend.characterId)
					{
						usedChar.charId = friend.characterId;
						int index = poolCharacters.IndexOf(characterExist);
						SetCharacterData(index, usedChar);
					}
					else
					{
						characterExist.gameObject.SetActive(true);
					}
				}
				else
				{
					SetCharacterData(poolCount, usedChar);
					poolCount++;
				}
			}
			List<string> randomIds = CharacterManager.Instance.GetRandomPlayerCharacterIds(TotalAmount);


			for (int i = 0; i < randomIds.Count; i++)
			{
				string characterId = randomIds[i];
				if (charactersInCommand.Contains(characterId))
				{
					continue;
				}

                // A pool button already holding this character with no player id is shown again
                // and counted.
                GuiCharButton alreadySetted = poolCharacters.FirstOrDefault(x => x.CharacterId == characterId && String.IsNullOrEmpty(x.PlayerId));
				if (alreadySetted != null)
				{
					alreadySetted.gameObject.SetActive(true);
					poolCount++;
				}
				else
				{
                    // Characters sitting in a slot without a player id are not offered in the pool
                    // either.
                    GuiCommandCharButton characterExist = commandCharacters.FirstOrDefault(x => x.CharacterId == characterId && String.IsNullOrEmpty(x.PlayerId));
					if (characterExist)
					{
						continue;
					}
					sCharacterUsage usage = new sCharacterUsage();
					usage.charId = characterId;
					SetCharacterData(poolCount, usage);
					poolCount++;
					// The cap is checked only after a new button is created, e.g. 4 friend entries
					// leave room for up to 26 random ones.
					if (poolCount == TotalAmount)
					{
						break;
					}
				}
			}

			// Buttons past poolCount are cleared, hidden and lose their handler.
			for (int i = poolCount; i < poolCharacters.Count; i++)
			{
                poolCharacters[i].SetCharUsageInfo(null);
				poolCharacters[i].gameObject.SetActive(false);
				poolCharacters[i].ButtonClick = null;
			}
        }

        /// <summary>
        /// Claims the pool button at index, shows it and binds the usage plus the click and
        /// long-click handlers.
        /// </summary>
        GuiCharButton SetCharacterData(int index, sCharacterUsage usage)
        {
			GuiCharButton charButton = GetOrCreateCharButton(index);
			charButton.gameObject.SetActive(true);
			charButton.SetCharUsageInfo(usage);
			charButton.ButtonClick = OnPoolButtonClick;
			charButton.LongClick = OnLongClick;
			return charButton;
		}


        private void OnLongClick(GuiCharButton button)
        {
            SpellInfoPopup.Show(button);
        }

        /// <summary>
        /// Same reuse-or-append pattern as GetGuiRewardItem, applied to the character pool.
        /// </summary>
        GuiCharButton GetOrCreateCharButton(int index)
        {
            if(index < poolCharacters.Count)
                return poolCharacters[index];
            GuiCharButton newCharButton = charPrefab.GetInstanceSameParent<GuiCharButton>(false);
            poolCharacters.Add(newCharButton);
            return newCharButton;
        }

        
        /// <summary>
        /// Any click on a briefing slot opens the command view.
        /// </summary>
        void OnBriefingButtonClick(GuiCharButton briefingButton)
        {
            CommandModeToggle.isOn = true;
        }

        /// <summary>
        /// Removing a character returns it to the pool. The pool button with the same character and
        /// player id is shown again, or a new one is appended. Then the briefing slot holding that
        /// character and the clicked slot are both emptied.
        /// </summary>
        void OnCommandButtonClick(GuiCharButton button)
        {
            if (button.IsEmpty)
                return;

            GuiCharButton poolButton = poolCharacters.FirstOrDefault(x => x.CharacterId == button.CharacterId && x.PlayerId == button.PlayerId);
            if (poolButton == null)
            {
                SetCharacterData(poolCharacters.Count, button.CharacterUsage);
            }
            else
            {
                poolButton.gameObject.SetActive(true);
            }
            
            GuiCommandCharButton briefingButton = briefingCharacters.FirstOrDefault(x => x.CharacterId == button.CharacterId && x.PlayerId == button.PlayerId);
            briefingButton.SetCharUsageInfo(null);
            button.SetCharUsageInfo(null);
        }

        /// <summary>
        /// True only when no command slot is empty.
        /// </summary>
        public bool IsFullCommand()
        {
            return commandCharacters.All(x => !x.IsEmpty);
        }

        /// <summary>
        /// Allows one character per class. If a filled slot has the same CharClass, the pool
        /// character replaces it unless that slot is fixed, in which case nothing happens.
        /// Otherwise the character fills the first empty unlocked slot in both views and its pool
        /// button hides. With no such slot, nothing changes.
        /// </summary>
        void OnPoolButtonClick(GuiCharButton poolButton)
        {
            GuiCommandCharButton commandButton = commandCharacters.FirstOrDefault(x => !x.IsEmpty && x.CharClass == poolButton.CharClass);
            if (commandButton != null)
            {
                if (!commandButton.IsFixed)
                {
                    // Matching is by CharacterUsage reference, so it has to run before
                    // OnCommandButtonClick empties that slot.
                    GuiCommandCharButton briefingButton = briefingCharacters.FirstOrDefault(x => x.CharacterUsage == commandButton.CharacterUsage);
                    OnCommandButtonClick(commandButton);
                    commandButton.SetCharUsageInfo(poolButton.CharacterUsage);
                    briefingButton.SetCharUsageInfo(poolButton.CharacterUsage);
                    
                    poolButton.gameObject.SetActive(false);
                }
                return;
            }


            GuiCommandCharButton emptyToggle = commandCharacters.FirstOrDefault(x => x.IsEmpty && !x.IsLocked);
            GuiCommandCharButton emptyBriefingToggle = briefingCharacters.FirstOrDefault(x => x.IsEmpty && !x.IsLocked);
            if (emptyToggle != null)
            {
                emptyToggle.SetCharUsageInfo(poolButton.CharacterUsage);
                emptyBriefingToggle.SetCharUsageInfo(poolButton.CharacterUsage);
                poolButton.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Rebuilds PlayerManager.Command from the slots. It clears the list, skips empty slots,
        /// adds a borrowed character to UsedCharacters when no record for it exists yet, and stores
        /// a Copy of each usage.
        /// </summary>
        public void SetCommandData()
        {
            // player usage
			List<sCharacterUsage> playerCommand = PlayerManager.Instance.Command;
			playerCommand.Clear();
			for (int i = 0; i < this.commandCharacters.Length; i++)
			{
				GuiCommandCharButton toggle = this.commandCharacters[i];
				sCharacterUsage usage = toggle.CharacterUsage;
                if (usage == null)
                    continue;

				sCharacterUsage existingUsage = PlayerManager.Instance.UsedCharacters.FirstOrDefault(x => x.playerId == toggle.PlayerId && x.charId == usage.charId);
				// The player's own characters are never added to UsedCharacters.
				if (existingUsage == null && usage.playerId != PlayerManager.Instance.PlayerId)
				{
					PlayerManager.Instance.UsedCharacters.Add(usage);
				}
				playerCommand.Add(usage.Copy<sCharacterUsage>());
			}
        }


        /// <summary>
        /// Ignored while a scene is loading or when every slot is empty. A failed energy check
        /// opens the no-energy screen instead of starting.
        /// </summary>
        void OnPlayButton()
        {
            if (GameManager.Instance.IsSceneLoading)
                return;
            

            // Runs before the checks, so PlayerManager.Command reflects the slots even when the
            // start is refused.
            this.SetCommandData();
            List<sCharacterUsage> playerCommand = PlayerManager.Instance.Command;
            if (playerCommand.Count == 0)
                return;

            if (!PlayerManager.Instance.CanPlay(MissionManager.Instance.SelectedMission))
            {
                GuiNoEnergyScreen.Instance.Show();
                return;
            }

            foreach (sCharacterUsage item in playerCommand)
            {
                // Only borrowed characters (friend or random, whose playerId differs from the
                // local player) get their use counter raised, in the stored usage record that
                // SetCommandData keeps for them (the copy has an empty playerId where the record
                // may have none), and the command's copy takes it; this runs after the energy
                // check so a refused start changes no counters.
                if (item.playerId != PlayerManager.Instance.PlayerId)
                {
                    sCharacterUsage used = PlayerManager.Instance.UsedCharacters.First(x => x.charId == item.charId && (x.playerId ?? string.Empty) == (item.playerId ?? string.Empty));
                    // Pre-increment: a stored amount of 2 becomes 3, and the command entry also
                    // gets 3.
                    item.amount = ++used.amount;
                }
            }
            // User data is pushed with the raised counters before the mission starts.
            PlayerManager.Instance.UpdateUserData();
            GuiMenuManager.Instance.StartMission();
		}
	}
}
