/*
 * Keeps the player's saved record and the gameplay state derived from it. That state covers
 * currencies, regenerating life energy, experience and level-ups, equipment power, consumables,
 * quest items, mission history and key/value settings. Init or Reset must run first: they derive
 * the level, energy cap, main character, skill upgrades, spell points and equipment inventory from
 * the record. Nearly every change ends in UpdateUserData, which folds regenerated energy into the
 * record, stamps the server time and sends the whole record as JSON to BackendManager. Daily
 * quests and achievements are saved under their own keys, and events tell listeners about each
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BAT.Backend;
using BAT.Challenges;
using BAT.DailyRewards;
using BAT.LocalNotifications;
using UnityEngine;

namespace BAT
{
	/// <summary>
	/// A scene singleton: ConfigName and SaveToConfig sit in the IConfigManager regions, and the
	/// balance members sit in the Wallet region.
	/// </summary>
	public class PlayerManager : Singleton<PlayerManager>, IConfigManager, IWallet
	{
		public const string SOUND_KEY = "IsSound";
		public const string MUSIC_KEY = "IsMusic";
		public const string ANIMATION_KEY = "AnimationSpeed";

		[SerializeField]
		private sPlayer sData;

		private const string CONFIG_NAME = "player";
		/// <summary>
		/// Backend keys for data saved apart from the player record, which goes under CONFIG_NAME.
		/// </summary>
		public const string MISSION_PROGRESS_NAME = "missionProgress";
		public const string DAILY_QUESTS_NAME = "dailyQuestsProgress";
		public const string ACHIEVEMENTS_NAME = "achievementsProgress";
		private const string PUBLIC_PLAYER = "PublicPlayer";
		private const string InternetPermission = "android.permission.INTERNET";
		private const string AccessNetworkStatePermission = "android.permission.ACCESS_NETWORK_STATE";
		private const string GetAccountsPermission = "android.permission.GET_ACCOUNTS";
		private EquipmentInventory _equipmentInventory;
		/// <summary>
		/// Not stored in sData; derived from experience in Init and Reset and raised by one in each
		/// OnNewLevel.
		/// </summary>
		private int _currentLevel = 1;
		/// <summary>
		/// Regeneration cap used by CurrentLifeEnergyF; set from level data in Init and Reset and
		/// from the level reward in OnNewLevel.
		/// </summary>
		private int maxLifeEnergy;
		private sCharacter mainCharacter;
		/// <summary>
		/// Cached by the currency getters each time they are read.
		/// </summary>
		private CurrencyAmount softCurrency;
		private CurrencyAmount spellPoints;
		private CurrencyAmount hardCurrency;
		/// <summary>
		/// _nextLevelExp is the experience total that triggers the next level; _currentLevelExp is
		/// the total at which the current level began.
		/// </summary>
		private int _nextLevelExp;
		private int _currentLevelExp;
		private BAT.Challenges.sPlayerQuests dailyQuestsData = new BAT.Challenges.sPlayerQuests();
		private BAT.Challenges.sAchProgressData achievementsProgress = new BAT.Challenges.sAchProgressData();
		public List<string> CompleteSequence;
		public int CountSlotsForPers;
		/// <summary>
		/// The only permission requested in Awake on Android.
		/// </summary>
		private readonly string[] _permissions = {GetAccountsPermission};
		/// <summary>
		/// Only raised by UpdatePowerLevel, never lowered.
		/// </summary>
		private int powerLevel;
		/// <summary>
		/// A public delegate field rather than an event, so outside code can assign or invoke it
		/// directly.
		/// </summary>
		public Action<int> TotalPowerChanged;
		private int totalPower;

		public event Action<PlayerManager> Inited;
		public event Action<int> NewLevelReceived;
		public event Action<sConsumableInventory, sConsSlot> ConsAmountChanged;
		public event Action<sConsumableInventory, sConsSlot> ConsSlotAdded;
		public event Action<BoosterConfigManager.Booster> BoosterOpened;
		public event Action<Equipment> EquipAmountChanged;
		public event Action<Equipment> EquipSlotAdded;
		public event Action<int> PowerLevelChanged;
		public event Action<string> PlayerNameChanged;
		public event Action<int> LifeEnergySubtracted;
		public event Action<int> LifeEnergyAdded;
		public event Action<int> ExperienceChanged;
		public event Action<Equipment, int> EquipmentUpgraded;
		public event Action<string> CharacterChanged;
		public event Action<SkillUpgrade> UpgradeReceived;

		public bool IsInited { get; private set; }

		public DateTime UpdateTime
		{
			get { return DateTime.FromFileTimeUtc(sData.updateDate); }
		}

		/// <summary>
		/// Reads the time stamped by the LastShopEquipments setter.
		/// </summary>
		public DateTime UpdateShopTime
		{
			get { return DateTime.FromFileTimeUtc(sData.fistDailyLogin); }
		}

		public List<sShopSlot> LastShopEquipments
		{
			get { return sData.lastShopEquips; }
			// A null list is ignored; otherwise the list is replaced, the shop time is stamped
			// with the current server time and the record is saved.
			set
			{
				if (value == null)
				{
					return;
				}

				sData.lastShopEquips = value;
				sData.fistDailyLogin = BackendManager.Instance.CurrentServerTime.ToFileTimeUtc();
				UpdateUserData();
			}
		}

		public List<sCharacterUsage> Command
		{
			get { return sData.command; }
		}

		public string PlayerName
		{
			get { return sData.playerName; }
			// The name is trimmed first, so whitespace-only names count as empty; empty or
			// unchanged names skip both the save and PlayerNameChanged.
			set
			{
				value = value.Trim();

				if (string.IsNullOrEmpty(value))
				{
					return;
				}

				if (sData.playerName == value)
				{
					return;
				}

				sData.playerName = value;
				UpdateUserData();
				PlayerNameChanged?.Invoke(sData.playerName);
			}
		}

		public SkillUpgrades Upgrades { get; private set; }

		public string PlayerId
		{
			get { return BackendManager.Instance.PlayerId; }
		}


		public BAT.Challenges.sPlayerQuests DailyQuestsData
		{
			get { return dailyQuestsData; }
		}

		public List<sAchProgress> AchievementsProgress
		{
			get { return achievementsProgress.progresses; }
		}

		public List<sQuestItem> QuestItems
		{
			get { return sData.questItems; }
		}

		public EquipmentInventory EquipmentInventory
		{
			get { return _equipmentInventory; }
		}

		public int CurrentLifeEnergy
		{
			get
			{
				// Floors the fractional energy, so 6.9 units read as 6.
				return Mathf.FloorToInt(CurrentLifeEnergyF);
			}
		}

		/// <summary>
		/// Stored energy plus one unit per LifeEnergySecondsCost seconds since the last save,
		/// clamped to 0..maxLifeEnergy. With a stored 3.5, a cost of 300 s and 900 s elapsed, this
		/// gives 3.5 + 3 = 6.5; with a cap of 5 it returns 5.
		/// </summary>
		public float CurrentLifeEnergyF
		{
			get
			{
				var seconds = (float) TimeSinceUpdate.TotalSeconds;
				var energy = sData.lifeEnergy.currentLifeEnergy + seconds / Singleton<GameConstsManager>.Instance.LifeEnergySecondsCost;
				energy = Mathf.Clamp(energy, 0, maxLifeEnergy);

				return energy;
			}
		}

		/// <summary>
		/// Energy held above the cap; it neither regenerates nor is clamped, and SubtractLifeEnergy
		/// spends it first.
		/// </summary>
		public int BonusLifeEnergy
		{
			get { return sData.lifeEnergy.bonusLifeEnergy; }
		}

		public int TotalLifeEnergy
		{
			get { return CurrentLifeEnergy + BonusLifeEnergy; }
		}

		/// <summary>
		/// A zero cap is replaced by 1 and written back to the field, so CurrentLifeEnergyF clamps
		/// to 1 from then on.
		/// </summary>
		public int MaxLifeEnergy
		{
			get
			{
				if (maxLifeEnergy == 0)
				{
					maxLifeEnergy = 1;
				}

				return maxLifeEnergy;
			}
		}

		/// <summary>
		/// Zero before initialization, so regeneration adds nothing until Init or Reset has run.
		/// </summary>
		public TimeSpan TimeSinceUpdate
		{
			get
			{
				if (!IsInited)
				{
					return new TimeSpan();
				}

				var startTime = BackendManager.Instance.GetDateTime(sData.updateDate);
				var currentTime = BackendManager.Instance.CurrentServerTime;

				return currentTime - startTime;
			}
		}

		/// <summary>
		/// Rebuilds the character normalized to the current level and switches Upgrades to it
		/// before saving, so Upgrades must already exist from Init or Reset.
		/// </summary>
		public void SetMainCharacter(string characterId)
		{
			mainCharacter = Singleton<CharacterManager>.Instance.GetNormalized(characterId, CurrentLevel);
			sData.characterId = characterId;
			Upgrades.ChangeCharacter(characterId);

			UpdateUserData();

			CharacterChanged?.Invoke(characterId);
		}

		public sCharacter MainCharacter
		{
			get { return mainCharacter; }
		}

		public List<sCharacterUsage> UsedCharacters
		{
			get { return sData.usedCharacters; }
		}


		public int SoftCurrency
		{
			get
			{
				// First throws InvalidOperationException when the balance has no soft entry.
				softCurrency = sData.currenciesBalance.First(x => x.currencyId == "soft");

				return softCurrency.amount;
			}
		}

		public int SpellPoints
		{
			get
			{
				// CheckSpellPoints, run in Init and Reset, adds this entry if it is missing.
				spellPoints = sData.currenciesBalance.FirstOrDefault(x => x.currencyId == "spellPoints");

				return spellPoints.amount;
			}
		}

		public int HardCurrency
		{
			get
			{
				hardCurrency = sData.currenciesBalance.First(x => x.currencyId == "hard");

				return hardCurrency.amount;
			}
		}

		/// <summary>
		/// An unknown item reads as 0.
		/// </summary>
		public int GetQuestItemAmout(string itemId)
		{
			var item = sData.questItems.FirstOrDefault(x => x.questItemId == itemId);

			if (item == null)
			{
				return 0;
			}

			return item.questItemAmount;
		}

		/// <summary>
		/// The first add creates the entry, and the amount is added as given. Pass isUpdateData
		/// false to batch several changes into one save.
		/// </summary>
		public void AddQuestItem(string itemId, int amount, bool isUpdateData)
		{
			if (string.IsNullOrEmpty(itemId))
			{
				return;
			}

			var item = sData.questItems.FirstOrDefault(x => x.questItemId == itemId);

			if (item == null)
			{
				item = new sQuestItem();
				item.questItemId = itemId;
				sData.questItems.Add(item);
			}

			item.questItemAmount += amount;

			if (isUpdateData)
			{
				UpdateUserData();
			}
		}

		/// <summary>
		/// Adds every entry without saving, then saves once at the end.
		/// </summary>
		public void AddQuestItems(List<sQuestItem> items)
		{
			foreach (var questItem in items)
			{
				AddQuestItem(questItem.questItemId, questItem.questItemAmount, false);
			}

			UpdateUserData();
		}

		/// <summary>
		/// True only when the item exists and its held count is at least amount; an unknown item is
		/// false even for amount 0.
		/// </summary>
		public bool HasQuestItem(string itemId, int amount)
		{
			var item = sData.questItems.FirstOrDefault(x => x.questItemId == itemId);

			if (item == null || item.questItemAmount < amount)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// All entries must pass and an empty list returns true. Each entry is checked alone
		/// against the full held count, so repeated ids are not summed.
		/// </summary>
		public bool HasQuestItems(List<sQuestItem> items)
		{
			foreach (var questItem in items)
			{
				if (!HasQuestItem(questItem.questItemId, questItem.questItemAmount))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// The count is not floored at zero here; HasQuestItem or HasQuestItems give the check that
		/// keeps it from going below the amount held.
		/// </summary>
		public void RemoveQuestItem(string itemId, int amount, bool isUpdateData)
		{
			var item = sData.questItems.FirstOrDefault(x => x.questItemId == itemId);

			item.questItemAmount -= amount;

			if (isUpdateData)
			{
				UpdateUserData();
			}
		}

		/// <summary>
		/// Removes every entry without saving, then saves once.
		/// </summary>
		public void RemoveQuestItems(List<sQuestItem> items)
		{
			foreach (var questItem in items)
			{
				RemoveQuestItem(questItem.questItemId, questItem.questItemAmount, false);
			}

			UpdateUserData();
		}

		#region IConfigManager Members

		public string ConfigName
		{
			get { return CONFIG_NAME; }
		}

		#endregion


		public int CurrentLevelExp { get { return _currentLevelExp; } }
		public int CurrentLevel
		{
			get { return _currentLevel; }
		}

		public int Experience
		{
			get { return sData.experience; }
		}

		public int NextLevelExperience
		{
			get { return _nextLevelExp; }
		}

		/// <summary>
		/// The type Init and Reset cast their data to.
		/// </summary>
		public Type DataType
		{
			get { return typeof(sPlayer); }
		}

		public sConsumableInventory ConsInventory
		{
			get { return sData.consInventory; }
		}

		#region IConfigManager Members

		/// <summary>
		/// Returns the live record itself, not a copy.
		/// </summary>
		public object SaveToConfig()
		{
			return sData;
		}

		#endregion

		public int PowerLevel
		{
			get { return powerLevel; }
			// Listeners hear only real changes.
			set
			{
				if (powerLevel == value)
				{
					return;
				}

				powerLevel = value;
				PowerLevelChanged?.Invoke(powerLevel);
			}
		}

		public int PowerToNextLevel
		{
			// The total power needed to unlock the level after the current one.
			get { return Singleton<PowerLevelConfig>.Instance.PowerToUnlock(PowerLevel + 1); }
		}

		public int TotalPower
		{
			get { return totalPower; }
			set
			{
				if (totalPower == value)
				{
					return;
				}

				totalPower = value;
				TotalPowerChanged?.Invoke(totalPower);
			}
		}

		public int CompletedQuests
		{
			get { return sData.completedQuests; }
		}

		public int CompletedDaily
		{
			get { return sData.completedDaily; }
		}

		public int CompletedDungeons
		{
			get { return sData.completedDungeons; }
		}

		public List<sPlayedMission> PlayedMissions
		{
			get { return sData.playedMissions; }
		}

		public List<sCompletedMission> CompletedMissions
		{
			get { return sData.completedMissions; }
		}

		/// <summary>
		/// Listens for friends data from the backend and asks for the listed permissions when any
		/// is missing; both permission callbacks are empty, so the result is not acted on here.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			BackendManager.Instance.FriendsDataEH += OnFriendsDataChanged;

			if (!IsPermissionsGranted())
			{
				AndroidPermissionsManager.RequestPermission(_permissions, new AndroidPermissionCallback(s => {}, s => {}));
			}
		}

		private bool IsPermissionsGranted()
		{
			// Other platforms count as granted.
			if (Application.platform != RuntimePlatform.Android)
			{
				return true;
			}

			return _permissions.All(AndroidPermissionsManager.IsPermissionGranted);
		}


		public List<sFriendData> FriendsData
		{
			get { return friendsData; }
		}

		private List<sFriendData> friendsData = new List<sFriendData>();

		private void OnFriendsDataChanged(List<sFriendData> friends)
		{
			// Keeps the reference that was passed in rather than copying it.
			friendsData = friends;
		}

		/// <summary>
		/// Order matters: the level comes first because the thresholds, energy cap, normalized
		/// character, spell points and slot count all depend on it. Upgrades must exist before
		/// CheckSpellPoints asks it for used points. IsInited is set before Inited fires, so
		/// listeners already see regeneration counted.
		/// </summary>
		public void Init(object data)
		{
			sData = data as sPlayer;

			// Stamped in memory and saved with the record on the next UpdateUserData.
			sData.buildVersion = Application.version;

			_currentLevel = Singleton<PlayerLevelsManager>.Instance.GetCurrentLevel(sData.experience);
			_nextLevelExp = Singleton<PlayerLevelsManager>.Instance.GetNextLevelExp(_currentLevel);

			if (_currentLevel > 1)
			{
				// The start of the current level is the threshold that ended the previous one; at
				// level 3 it is GetNextLevelExp(2).
				_currentLevelExp = Singleton<PlayerLevelsManager>.Instance.GetNextLevelExp(_currentLevel - 1);
			}

			maxLifeEnergy = Singleton<PlayerLevelsManager>.Instance.GetMaxLifeEnergy(_currentLevel);
			mainCharacter = Singleton<CharacterManager>.Instance.GetNormalized(sData.characterId, _currentLevel);

			Upgrades = new SkillUpgrades(sData.characterId, sData.appliedUpgrades);

			CheckSpellPoints();

			InitInventory();

			UpdatePowerLevel();

			IsInited = true;

			if (Inited != null)
			{
				Inited(this);
			}
		}

		/// <summary>
		/// Runs the same setup as Init, but zeroes _currentLevelExp at level 1 and fires no Inited.
		/// It then calls ResetPlayerData, which saves the given record together with empty
		/// achievements and daily quests and reloads the menu.
		/// </summary>
		public void Reset(object data)
		{
			sData = data as sPlayer;

			sData.buildVersion = Application.version;

			_currentLevel = Singleton<PlayerLevelsManager>.Instance.GetCurrentLevel(sData.experience);
			_nextLevelExp = Singleton<PlayerLevelsManager>.Instance.GetNextLevelExp(_currentLevel);

			if (_currentLevel > 1)
			{
				_currentLevelExp = Singleton<PlayerLevelsManager>.Instance.GetNextLevelExp(_currentLevel - 1);
			}
			else
			{
				_currentLevelExp = 0;
			}

			maxLifeEnergy = Singleton<PlayerLevelsManager>.Instance.GetMaxLifeEnergy(_currentLevel);
			mainCharacter = Singleton<CharacterManager>.Instance.GetNormalized(sData.characterId, _currentLevel);

			Upgrades = new SkillUpgrades(sData.characterId, sData.appliedUpgrades);

			CheckSpellPoints();

			InitInventory();

			UpdatePowerLevel();

			IsInited = true;
			ResetPlayerData();
		}

		/// <summary>
		/// Keeps the data and hands the same object to DailyQuestsManager, so both work on one
		/// instance.
		/// </summary>
		public void InitDailyQuests(sPlayerQuests quests)
		{
			dailyQuestsData = quests;
			Singleton<DailyQuestsManager>.Instance.InitDailyQuests(quests);
		}

		public void UpdateDailyQuestsData()
		{
			// Stamps the update time before serializing, so the saved JSON carries it.
			DailyQuestsData.lastUpdateTime = BackendManager.Instance.GetLongTime(BackendManager.Instance.CurrentServerTime);

			BackendManager.Instance.UpdateUserData(DAILY_QUESTS_NAME, JsonUtility.ToJson(DailyQuestsData), true);
		}

		public void ResetDailyQuests()
		{
			// The fresh object is saved but not passed to DailyQuestsManager here.
			dailyQuestsData = new sPlayerQuests();

			BackendManager.Instance.UpdateUserData(DAILY_QUESTS_NAME, JsonUtility.ToJson(DailyQuestsData), true);
		}

		public void InitAchievements(BAT.Challenges.sAchProgressData achievs)
		{
			// Shares the same object with AchievementsManager, as InitDailyQuests does.
			achievementsProgress = achievs;
			Singleton<AchievementsManager>.Instance.InitAchievements(achievs);
		}

		public void UpdateAchievementsData()
		{
			BackendManager.Instance.UpdateUserData(ACHIEVEMENTS_NAME, JsonUtility.ToJson(achievementsProgress), true);
		}

		public void ResetAchievements()
		{
			achievementsProgress = new BAT.Challenges.sAchProgressData();
			BackendManager.Instance.UpdateUserData(ACHIEVEMENTS_NAME, JsonUtility.ToJson(achievementsProgress), true);
		}

		/// <summary>
		/// Sums the power of each equipment slot that has an id and a known item, taken from the
		/// item's rarity and the slot's own level. The equipment is fetched at level 1 only to read
		/// its rarity. TotalPower always follows the sum, but PowerLevel only moves up.
		/// </summary>
		private void UpdatePowerLevel()
		{
			var totalPower = 0;

			foreach (var slot in sData.equipInventory.slots)
			{
				if (string.IsNullOrEmpty(slot.itemId))
				{
					continue;
				}

				var equip = Singleton<ItemsManager>.Instance.GetEquipment(slot.itemId, 1);
				if (equip == null)
				{
					continue;
				}

				totalPower += Singleton<ItemsPowerManager>.Instance.GetPower(equip.rarity, slot.level).power;
			}

			TotalPower = totalPower;

			var powerLevel = Singleton<PowerLevelConfig>.Instance.GetPowerLevel(totalPower);

			if (powerLevel > PowerLevel)
			{
				PowerLevel = powerLevel;
			}
		}

		/// <summary>
		/// Adds each booster item without its own save, then adds hard and soft currency;
		/// AddCurrencyAmount saves only for a positive amount. Pass generateEvent false to add the
		/// contents without BoosterOpened.
		/// </summary>
		public void ReceiveBooster(BoosterConfigManager.Booster booster, bool generateEvent = true)
		{
			var all = booster.GetAll();

			foreach (var data in all)
			{
				AddEquipmentWithoutUpdate(data.dataId, data.amount);
			}

			AddCurrencyAmount("hard", booster.hard, booster.dropType, "booster");
			AddCurrencyAmount("soft", booster.soft, booster.dropType, "booster");

			if (generateEvent)
			{
				OnBoosterOpened(booster);
			}
		}

		/// <summary>
		/// Sizes the active slots for the current level. It unhooks the old inventory before
		/// replacing it, so a second Init or Reset leaves no stale PutOn/PutOff handlers.
		/// </summary>
		private void InitInventory()
		{
			var count = Singleton<PlayerLevelsManager>.Instance.GetEquipSlotsCount(_currentLevel);

			sData.activeInventory.Init(count);

			if (_equipmentInventory != null)
			{
				_equipmentInventory.PutOnEH -= OnPutOn;
				_equipmentInventory.PutOffEH -= OnPutOff;
			}

			_equipmentInventory = new EquipmentInventory(sData);

			_equipmentInventory.PutOnEH += OnPutOn;
			_equipmentInventory.PutOffEH += OnPutOff;
		}

		/// <summary>
		/// An unowned item reads as level 1. A stored level below 1 is raised to 1 in memory; it is
		/// not saved here.
		/// </summary>
		public int GetEquipmentLevel(string itemId)
		{
			var slot = sData.equipInventory.slots.FirstOrDefault(x => x.itemId == itemId);

			if (slot == null)
			{
				return 1;
			}

			if (slot.level < 1)
			{
				slot.level = 1;
			}

			return slot.level;
		}

		/// <summary>
		/// Dungeon and daily missions only raise their counters. Any other type raises
		/// completedQuests and keeps the best result for each mission: with a stored 2, a new 3
		/// replaces it and saves. A new result of 2 or less returns before UpdateUserData, so that
		/// counter increment waits for the next save.
		/// </summary>
		public void AddCompletedMission(string missionId, int result, string missionType)
		{
			var type = missionType.ParseToEnum<TypeOfMission>();

			switch (type)
			{
				case TypeOfMission.dungeon:
					sData.completedDungeons++;
					break;
				case TypeOfMission.daily:
					sData.completedDaily++;
					break;
				default:
					sData.completedQuests++;

					var item = sData.completedMissions.FirstOrDefault(x => x.mId == missionId);

					// An existing entry with a better result takes the new result.
					if (item != null)
					{
						if (item.result >= result)
						{
							return;
						}
						item.result = result;
					}
					else
					{
						item = new sCompletedMission();
						item.mId = missionId;
						item.result = result;
						item.dt = BackendManager.Instance.CurrentServerTime.ToFileTimeUtc();
						sData.completedMissions.Add(item);
					}

					break;
			}

			UpdateUserData();
		}

		/// <summary>
		/// Only quest missions that are not yet completed are tracked; replaying one refreshes its
		/// time stamp instead of adding a duplicate.
		/// </summary>
		public void AddPlayedMission(sMission mission)
		{
			if (mission.missionType != TypeOfMission.quest.ToString())
			{
				return;
			}

			var missionId = mission.missionId;

			if (sData.completedMissions.Exists(x => x.mId == missionId))
			{
				return;
			}

			var item = sData.playedMissions.FirstOrDefault(x => x.mId == missionId);

			if (item != null)
			{
				item.dt = BackendManager.Instance.CurrentServerTimeL;
			}
			else
			{
				item = new sPlayedMission();
				item.mId = missionId;
				item.dt = BackendManager.Instance.CurrentServerTimeL;
				sData.playedMissions.Add(item);
			}

			UpdateUserData();
		}


		public bool IsMissionCompleted(string missionId)
		{
			// Null or empty ids count as not completed.
			if (string.IsNullOrEmpty(missionId))
			{
				return false;
			}

			return sData.completedMissions.Exists(x => x.mId == missionId);
		}

		public bool IsMissionPlayed(string missionId)
		{
			if (string.IsNullOrEmpty(missionId))
			{
				return false;
			}


			return sData.playedMissions.Exists(x => x.mId == missionId);
		}

		public sCompletedMission GetCompletedInfo(string missionId)
		{
			return sData.completedMissions.FirstOrDefault(x => x.mId == missionId);
		}

		public sPlayedMission GetPlayedInfo(string missionId)
		{
			return sData.playedMissions.FirstOrDefault(x => x.mId == missionId);
		}

		#region power up stuffs

		public void AddLifeEnergy(int amount, string itemId, string source)
		{
			// Fills regular energy up to the cap and sends the overflow, floored, to bonus. With a
			// cap of 10, 8.4 units now and amount 3, toFull is 1.6, so regular becomes 10 and
			// bonus gains floor(1.4) = 1.
			var now = CurrentLifeEnergyF;
			var toFull = MaxLifeEnergy - now;

			if (toFull >= amount)
			{
				// Adds to the stored value, not to the regenerated one; UpdateUserData then adds
				// the time-based regeneration back and stamps the time.
				sData.lifeEnergy.currentLifeEnergy += amount;
			}
			else
			{
				sData.lifeEnergy.currentLifeEnergy = MaxLifeEnergy;
				sData.lifeEnergy.bonusLifeEnergy += Mathf.FloorToInt(amount - toFull);
			}

			UpdateUserData();

			if (amount > 0)
			{
				// Analytics record only positive amounts, but LifeEnergyAdded fires for every
				// call.
				AnalyticsWrapper.AddResourceEvent("stamina", amount, itemId, source);
			}

			LifeEnergyAdded?.Invoke(amount);
		}

		/// <summary>
		/// Time left is the fractional gap to the cap times the seconds per unit: a cap of 10, 7.25
		/// units now and 300 s per unit give 2.75 * 300 = 825 s. At or above the cap it returns
		/// zero.
		/// </summary>
		public TimeSpan TimeToRefillLifeEnergy()
		{
			var currentEnergy = CurrentLifeEnergy;
			var maxEnergy = MaxLifeEnergy;
			var now = CurrentLifeEnergyF;

			if (currentEnergy < maxEnergy)
			{
				var timeToFullF = maxEnergy - now;
				var seconds = Singleton<GameConstsManager>.Instance.LifeEnergySecondsCost;
				var totalSeconds = timeToFullF * seconds;
				return TimeSpan.FromSeconds(totalSeconds);
			}

			return new TimeSpan();
		}

		public bool CanPlay(sMission mission)
		{
			// Counts floored regular energy plus bonus.
			return TotalLifeEnergy >= mission.energyCost;
		}

		/// <summary>
		/// Spends bonus first, then regular energy, and returns false with nothing changed when the
		/// total is short. With bonus 2, regular 5.5 and amount 4, the result is -2: bonus becomes
		/// 0 and the stored regular energy drops by 2. UpdateUserData then adds the regeneration
		/// since the last save back in.
		/// </summary>
		public bool SubtractLifeEnergy(int amount)
		{
			var currentLifeEnergy = CurrentLifeEnergyF;
			var bonus = BonusLifeEnergy;
			var total = currentLifeEnergy + bonus;

			if (total < amount)
			{
				return false;
			}

			var result = bonus - amount;
			sData.lifeEnergy.bonusLifeEnergy = Mathf.Clamp(result, 0, bonus);

			if (result < 0)
			{
				sData.lifeEnergy.currentLifeEnergy += result;
			}

			UpdateUserData();

			LifeEnergySubtracted?.Invoke(amount);

			return true;
		}

		#endregion


		#region settings

		/// <summary>
		/// The first use adds the key, and a save happens only when the stored text changes.
		/// </summary>
		private void UpdateSetting(string key, string data)
		{
			if (string.IsNullOrEmpty(key))
			{
				return;
			}

			var item = sData.settings.FirstOrDefault(x => x.key == key);

			if (item == null)
			{
				item = new sDataPair {key = key};
				sData.settings.Add(item);
			}

			if (item.data == data)
			{
				return;
			}

			item.data = data;

			UpdateUserData();
		}

		/// <summary>
		/// Primitives and strings are stored as plain text; everything else is stored as JSON.
		/// </summary>
		private static bool IsSimpleType(Type type)
		{
			return type.IsPrimitive || type == typeof(string);
		}

		/// <summary>
		/// A missing or empty entry returns defaultValue. Primitives are parsed with the invariant
		/// culture, so "0.5" reads as 0.5 on any locale; other types are read with JsonUtility.
		/// </summary>
		public T GetSetting<T>(string key, T defaultValue = default(T))
		{
			var item = sData.settings.FirstOrDefault(x => x.key == key);

			if (item == null || string.IsNullOrEmpty(item.data))
			{
				return defaultValue;
			}

			var type = typeof(T);

			if (IsSimpleType(type))
			{
				return (T) Convert.ChangeType(item.data, type, System.Globalization.CultureInfo.InvariantCulture);
			}

			return JsonUtility.FromJson<T>(item.data);
		}

		/// <summary>
		/// The write side of GetSetting: the same type test picks plain text or JSON, so values
		/// read back in the form they were written.
		/// </summary>
		public void SetSetting<T>(string key, T value)
		{
			if (string.IsNullOrEmpty(key))
			{
				return;
			}

			var type = typeof(T);
			var stringData = IsSimpleType(type) ? value.ToStringInvariant() : JsonUtility.ToJson(value);

			UpdateSetting(key, stringData);
		}

		#endregion

		/// <summary>
		/// Forwards inventory put-on and put-off notices to the public delegates, then saves.
		/// </summary>
		private void OnPutOn(Equipment equipment, sActiveSlot slot)
		{
			PutOnEH?.Invoke(equipment, slot);

			UpdateUserData();
		}

		public Action<Equipment, sActiveSlot> PutOnEH;
		public Action<Equipment, sActiveSlot> PutOffEH;

		private void OnPutOff(Equipment equipment, sActiveSlot slot)
		{
			PutOffEH?.Invoke(equipment, slot);

			UpdateUserData();
		}

		public void AddExperience(int amount)
		{
			sData.experience += amount;
			// Listeners get the amount added, not the new total.
			ExperienceChanged?.Invoke(amount);

			// Levels up while the experience reaches the next level; OnNewLevel can give experience
			// as a reward, which calls back here. Nothing happens at the maximum level.
			while (sData.experience >= _nextLevelExp && _currentLevel != Singleton<PlayerLevelsManager>.Instance.MaxLevel())
			{
				OnNewLevel();
			}
		}

		/// <summary>
		/// Clears every applied upgrade, so the balance goes back to the level's full allowance.
		/// </summary>
		public void ResetSpellPoints()
		{
			Upgrades.Reset();
			CheckSpellPoints();
			UpdateUserData();
		}

		/// <summary>
		/// Balance is the level's allowance minus the points spent: an allowance of 5 with 3 used
		/// gives 2. The entry is created if missing. A negative result leaves the amount as it was.
		/// </summary>
		private void CheckSpellPoints()
		{
			var total = Singleton<PlayerLevelsManager>.Instance.GetSpellPointsCount(_currentLevel);
			var item = sData.currenciesBalance.FirstOrDefault(x => x.currencyId == "spellPoints");

			if (item == null)
			{
				item = new CurrencyAmount();
				item.currencyId = "spellPoints";
				sData.currenciesBalance.Add(item);
			}

			var used = Upgrades.GetUsedSpellPoints();
			var result = total - used;

			if (result >= 0)
			{
				item.amount = result;
			}
		}

		/// <summary>
		/// Each call advances exactly one level. An experience reward calls AddExperience, so
		/// further levels can happen inside this call before NewLevelReceived fires for this one.
		/// </summary>
		private void OnNewLevel()
		{
			var oldLevel = _currentLevel.ToString();
			_currentLevel++;

			var reward = Singleton<PlayerLevelsManager>.Instance.GetLevelReward(_currentLevel);

			// The old threshold becomes the start of the new level before the next threshold is
			// looked up.
			_currentLevelExp = _nextLevelExp;
			_nextLevelExp = Singleton<PlayerLevelsManager>.Instance.GetNextLevelExp(_currentLevel);

			var newMaxLifeEnergy = reward.maxLifeEnergy;
			var delta = newMaxLifeEnergy - maxLifeEnergy;
			maxLifeEnergy = newMaxLifeEnergy;
			// Shifts stored energy by the change in cap, so the gap to full stays the same: a cap
			// going from 10 to 12 turns a stored 7 into 9.
			sData.lifeEnergy.currentLifeEnergy += delta;

			var amount = reward.equipSlots;
			sData.activeInventory.Init(amount);

			CheckSpellPoints();

			// Rewards with zero quantity, unparsable types, or items not found by their manager
			// are skipped.
			foreach (var item in reward.reward)
			{
				if (item.quantity == 0)
				{
					continue;
				}

				TypeOfReward type;

				if (!item.rewardType.TryParseToEnum(out type, true))
				{
					continue;
				}

				switch (type)
				{
					case TypeOfReward.soft:
						AddCurrencyAmount("soft", item.quantity, oldLevel, "new_level");

						break;
					case TypeOfReward.hard:
						AddCurrencyAmount("hard", item.quantity, oldLevel, "new_level");

						break;
					case TypeOfReward.exp:
						AddExperience(item.quantity);

						break;
					case TypeOfReward.consumable:
						if (Singleton<ConsumablesManager>.Instance.IsExists(item.item))
						{
							AddConsumableWithoutUpdate(item.item, item.quantity, "new_level");
						}

						break;
					case TypeOfReward.equipment:
						if (Singleton<ItemsManager>.Instance.IsExists(item.item))
						{
							AddEquipmentWithoutUpdate(item.item, item.quantity);
						}

						break;
					case TypeOfReward.questItem:
						AddQuestItem(item.item, item.quantity, true);

						break;
					case TypeOfReward.energy:
						AddLifeEnergy(item.quantity, _currentLevel.ToString(), "new_level");

						break;
				}
			}

			UpdateUserData();

			NewLevelReceived?.Invoke(_currentLevel);
		}

		/// <summary>
		/// Regenerated energy must be folded in before updateDate is stamped; stamped first,
		/// TimeSinceUpdate would be near zero and the regeneration since the last save would be
		/// lost. After both steps, regeneration counts again from this moment.
		/// </summary>
		public void UpdateUserData()
		{
			sData.lifeEnergy.currentLifeEnergy = CurrentLifeEnergyF;
			sData.updateDate = BackendManager.Instance.GetLongTime(BackendManager.Instance.CurrentServerTime);

			BackendManager.Instance.UpdateUserData(ConfigName, JsonUtility.ToJson(sData), true);
		}

		private void ResetPlayerData()
		{
			// The handler is attached before the data is sent, so it runs when the backend reports
			// the update.
			BackendManager.Instance.UserDataUpdateEH += OnReset;

			achievementsProgress = new sAchProgressData();
			dailyQuestsData = new sPlayerQuests();

			var data = new Dictionary<string, string>();
			data.Add(ACHIEVEMENTS_NAME, JsonUtility.ToJson(achievementsProgress));
			data.Add(DAILY_QUESTS_NAME, JsonUtility.ToJson(dailyQuestsData));
			data.Add(ConfigName, JsonUtility.ToJson(sData));

			// Sends all three keys in one update, with the given record under the player key.
			BackendManager.Instance.UpdateUserData(data, true);

			LocalNotificationsManager.Instance.Reset();
			DailyRewardsManager.Instance.Reset();
		}

		private void OnReset()
		{
			Debug.Log("Reset");
			// Detaches itself so it runs once per reset, hands the fresh data to the managers,
			// then reloads the menu scene.
			BackendManager.Instance.UserDataUpdateEH -= OnReset;

			InitAchievements(achievementsProgress);
			InitDailyQuests(DailyQuestsData);
			GameManager.Instance.LoadScene("menuScene");
		}

		#region Wallet

		public event Action<IWallet, CurrencyAmount> BalanceChangedEH;

		/// <summary>
		/// An unknown currency is logged and reads as 0, so CanAfford treats it as an empty
		/// balance.
		/// </summary>
		public int GetCurrencyBalance(string currencyId)
		{
			var item = sData.currenciesBalance.FirstOrDefault(x => x.currencyId == currencyId);

			if (item == null)
			{
				Debug.Log("Player data has no currency for id: " + currencyId);

				return 0;
			}

			return item.amount;
		}

		public void AddConsumable(string itemId, int amount, string source)
		{
			AddConsumableWithoutUpdate(itemId, amount, source);
			UpdateUserData();
		}

		public event Action<string, int> ConsumableSubtructed;

		/// <summary>
		/// Returns false and changes nothing when the slot is missing or short. Otherwise both
		/// events fire, then the change is logged and the record is saved.
		/// </summary>
		public bool SubtractConsumable(string itemId, int amount, string source)
		{
			var slot = ConsInventory.slots.FirstOrDefault(x => x.itemId == itemId);

			if (slot == null)
			{
				return false;
			}

			if (slot.amount < amount)
			{
				return false;
			}

			slot.amount -= amount;

			OnConsumableSubsctructed(itemId, amount);

			OnConsAmountChanged(slot);

			AnalyticsWrapper.DesignEvent("consumable", "subtract", itemId, source, amount);

			UpdateUserData();

			return true;
		}

		/// <summary>
		/// A new slot starts at amount and raises ConsSlotAdded; an existing one adds amount and
		/// raises ConsAmountChanged. Nothing is saved here.
		/// </summary>
		public void AddConsumableWithoutUpdate(string itemId, int amount, string source)
		{
			var slot = ConsInventory.slots.FirstOrDefault(x => x.itemId == itemId);

			if (slot == null)
			{
				slot = new sConsSlot();
				slot.itemId = itemId;
				slot.amount = amount;

				ConsInventory.slots.Add(slot);

				OnConsSlotAdded(slot);
			}
			else
			{
				slot.amount += amount;
				OnConsAmountChanged(slot);
			}

			AnalyticsWrapper.DesignEvent("consumable", "add", itemId, source, amount);
		}

		public void AddEquipment(string itemId, int amount = 1)
		{
			AddEquipmentWithoutUpdate(itemId, amount);
			UpdateUserData();
		}

		/// <summary>
		/// The inventory reports whether a new slot was made, which picks the event; power is then
		/// recalculated.
		/// </summary>
		public void AddEquipmentWithoutUpdate(string itemId, int amount = 1)
		{
			bool isNew;

			var equipment = EquipmentInventory.AddEquipment(itemId, amount, out isNew);

			if (isNew)
			{
				OnEquipSlotAdded(equipment);
			}
			else
			{
				OnEquipAmountChanged(equipment);
			}

			UpdatePowerLevel();
		}

		/// <summary>
		/// Needs a next upgrade, enough cards and enough soft currency, or it returns false
		/// unchanged. Cards are spent, but at least one card is kept: 5 owned with 5 required
		/// leaves 1. Power is recalculated after the level rises, and the soft payment saves the
		/// record.
		/// </summary>
		public bool UpgradeEquip(Equipment equip)
		{
			var upgrade = equip.GetNextLevelUpgrade();

			if (upgrade == null)
			{
				return false;
			}

			if (upgrade.cardsRequired > equip.Slot.amount || upgrade.moneyRequired > SoftCurrency)
			{
				return false;
			}

			equip.Slot.amount -= upgrade.cardsRequired;

			if (equip.Slot.amount == 0)
			{
				equip.Slot.amount = 1;
			}

			equip.EquipData.Upgrade(upgrade);
			equip.Slot.level++;

			UpdatePowerLevel();

			SubtractCurrencyAmount("soft", upgrade.moneyRequired, upgrade.level.ToString(), "equip_upgrade");
			AnalyticsWrapper.EquipUpgrade(equip.DataId, equip.Slot.level);

			EquipmentUpgraded?.Invoke(equip, equip.Slot.level);

			return true;
		}

		public bool BuyUpgrade(SkillUpgrade upgrade)
		{
			// Nothing is bought at the maximum level.
			if (upgrade.Level == upgrade.MaxLevel)
			{
				return false;
			}

			// The price is read before IncreaseLevel; the analytics and the payment afterwards see
			// the new level.
			var price = upgrade.NextLevelUpgrade.spellPoints;
			var balance = SpellPoints;

			if (balance < price)
			{
				return false;
			}


			Upgrades.IncreaseLevel(upgrade);

			AnalyticsWrapper.AbilityUpgrade(upgrade.DataId, upgrade.Level);

			SubtractCurrencyAmount("spellPoints", price, upgrade.Level.ToString(), "skill_upgrade");

			OnUpgradeReceived(upgrade);

			return true;
		}

		private void OnUpgradeReceived(SkillUpgrade upgrade)
		{
			UpgradeReceived?.Invoke(upgrade);
		}

		public bool BuyConsumable(string itemId)
		{
			var shopItem = Singleton<ShopManager>.Instance.GetConsumable(itemId);

			if (shopItem == null)
			{
				return false;
			}

			if (!CanAfford(shopItem))
			{
				return false;
			}

			// The analytics source follows the current scene.
			var where = GameManager.IsCurrentScene("menuScene") ? "menu_IAP" : "battle_IAP";
			AddConsumableWithoutUpdate(itemId, 1, where);
			SubtractCurrencyAmount(shopItem.price, itemId, "consumable");
			UpdateUserData();

			return true;
		}

		public bool CanAfford(CurrencyAmount amountToPay)
		{
			// Compares against GetCurrencyBalance, so an unknown currency counts as 0.
			var balance = GetCurrencyBalance(amountToPay.currencyId);

			return balance >= amountToPay.amount;
		}

		/// <summary>
		/// Every amount must be covered; an empty list is affordable.
		/// </summary>
		public bool CanAfford(List<CurrencyAmount> price)
		{
			foreach (var currencyAmount in price)
			{
				if (!CanAfford(currencyAmount))
				{
					return false;
				}
			}

			return true;
		}

		public bool CanAfford(sMagicUpgrade upgrade)
		{
			var spellPoints = GetCurrencyBalance("spellPoints");

			if (spellPoints < upgrade.spellPoints)
			{
				return false;
			}

			return true;
		}

		public bool CanAfford(sShopItem item)
		{
			foreach (var currencyAmount in item.price)
			{
				if (!CanAfford(currencyAmount))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Non-positive amounts and empty ids are ignored. Otherwise the balance grows, the change
		/// is logged and broadcast, and the record is saved.
		/// </summary>
		public void AddCurrencyAmount(string currencyId, int amount, string itemId, string source)
		{
			if (amount <= 0 || string.IsNullOrEmpty(currencyId))
			{
				return;
			}

			var item = sData.currenciesBalance.FirstOrDefault(x => x.currencyId == currencyId);

			if (item == null)
			{
				// A new entry starts at zero and has amount added below.
				item = new CurrencyAmount {currencyId = currencyId, amount = 0};
				sData.currenciesBalance.Add(item);
			}

			item.amount += amount;

			AnalyticsWrapper.AddResourceEvent(currencyId, amount, itemId, source);

			OnBalanceChanged(item);

			UpdateUserData();
		}

		public List<sMagicEffect> GetAppliedEffects()
		{
			return Singleton<UpgradesManager>.Instance.GetAppliedEffects(sData.appliedUpgrades);
		}

		private void OnBalanceChanged(CurrencyAmount currencyAmount)
		{
			BalanceChangedEH?.Invoke(this, currencyAmount);
		}

		public void AddCurrencyAmount(CurrencyAmount currencyAmount, string itemId, string source)
		{
			AddCurrencyAmount(currencyAmount.currencyId, currencyAmount.amount, itemId, source);
		}

		public void AddCurrencyAmount(List<CurrencyAmount> currencyAmounts, string itemId, string source)
		{
			foreach (var currencyAmount in currencyAmounts)
			{
				AddCurrencyAmount(currencyAmount, itemId, source);
			}
		}

		/// <summary>
		/// Non-positive amounts and empty ids are ignored. The balance is floored at zero: 30 minus
		/// 50 ends at 0, while analytics still record 50.
		/// </summary>
		public void SubtractCurrencyAmount(string currencyId, int amount, string itemId, string itemType)
		{
			if (amount <= 0 || string.IsNullOrEmpty(currencyId))
			{
				return;
			}

			var item = sData.currenciesBalance.FirstOrDefault(x => x.currencyId == currencyId);

			item.amount -= amount;
			item.amount = Mathf.Clamp(item.amount, 0, Int32.MaxValue);

			AnalyticsWrapper.SubtractResourceEvent(currencyId, amount, itemId, itemType);

			OnBalanceChanged(item);

			UpdateUserData();
		}

		public void SubtractCurrencyAmount(CurrencyAmount currencyAmount, string itemId, string itemType)
		{
			SubtractCurrencyAmount(currencyAmount.currencyId, currencyAmount.amount, itemId, itemType);
		}

		/// <summary>
		/// The same per-entry rules as the single version, but the record is saved once after the
		/// loop.
		/// </summary>
		public void SubtractCurrencyAmount(List<CurrencyAmount> currencyAmounts, string itemId, string itemType)
		{
			foreach (var currencyAmount in currencyAmounts)
			{
				if (currencyAmount.amount <= 0 || string.IsNullOrEmpty(currencyAmount.currencyId))
				{
					continue;
				}

				var item = sData.currenciesBalance.FirstOrDefault(x => x.currencyId == currencyAmount.currencyId);

				item.amount -= currencyAmount.amount;
				item.amount = Mathf.Clamp(item.amount, 0, Int32.MaxValue);

				AnalyticsWrapper.SubtractResourceEvent(currencyAmount.currencyId, currencyAmount.amount, itemId, itemType);
				OnBalanceChanged(item);
			}

			UpdateUserData();
		}

		#endregion

		/// <summary>
		/// Protected virtual raisers, so a subclass can change how each notice is sent.
		/// </summary>
		protected virtual void OnConsAmountChanged(sConsSlot slot)
		{
			ConsAmountChanged?.Invoke(ConsInventory, slot);
		}

		protected virtual void OnConsSlotAdded(sConsSlot slot)
		{
			ConsSlotAdded?.Invoke(ConsInventory, slot);
		}

		protected virtual void OnEquipAmountChanged(Equipment equipment)
		{
			EquipAmountChanged?.Invoke(equipment);
		}

		protected virtual void OnEquipSlotAdded(Equipment equipment)
		{
			EquipSlotAdded?.Invoke(equipment);
		}

		protected virtual void OnConsumableSubsctructed(string itemId, int amount)
		{
			ConsumableSubtructed?.Invoke(itemId, amount);
		}

		protected virtual void OnBoosterOpened(BoosterConfigManager.Booster booster)
		{
			BoosterOpened?.Invoke(booster);
		}
	}
}
