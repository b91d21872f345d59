/*
 * Runs the character equipment screen. It lists the player's equipment as toggle slots, binds the
 * character's active slots to the items placed in them, and previews stat changes for the item
 * picked in the list. Init and CacheGuiElements run once, on the first OnShow. InitializeData
 * rebuilds every slot from the PlayerManager inventory on each show and whenever the inventory
 * raises an equipment event. Selection lives in _selectedActiveSlot and _selectedEquipSlot.
 * Clicking an active slot opens the filtered list, a toggle sets the equipment selection, and each
 * step ends in SetCharParametersText and UpdateButtons, which read both fields.
 */
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BAT {
  public class GuiCharacterScreen : GuiScreen<GuiCharacterScreen> {

    [Header("MainParameters")]
    [SerializeField]
    public TextMeshProUGUI CharPower;

    [SerializeField]
    public TextMeshProUGUI CharSpeed;

    [SerializeField]
    public TextMeshProUGUI CharToughness;

    [Header("Parameters")]
    [SerializeField]
    public GuiTextParameter CharDamage;

    [SerializeField]
    public GuiTextParameter CharAccuracy;

    [SerializeField]
    public GuiTextParameter CharCriticalChance;

    [SerializeField]
    public GuiTextParameter CharCriticalDamage;

    [SerializeField]
    public GuiTextParameter CharStunChance;

    [SerializeField]
    public GuiTextParameter CharHealth;

    [SerializeField]
    public GuiTextParameter CharDefense;

    [SerializeField]
    public GuiTextParameter CharDodge;

    [SerializeField]
    public GuiTextParameter CharResist;

    [SerializeField]
    public GameObject EquipmentsList;

    [SerializeField]
    public Mask EquipsMask;

    [SerializeField]
    public Button CloseEquipListButton;

    [SerializeField]
    public TextMeshProUGUI SlotTitle;

    private RectTransform buttonsParent;

    [SerializeField]
    public Button PutOnButton;

    [SerializeField]
    public Button InfoButton;

    [SerializeField]
    public Button UpgradeButton;

    [SerializeField]
    public GameObject NoItemsAvailable;

    private GuiEquipSlot _equipSlotPrefab;

    /// <summary>
    /// One visual slot per inventory item, matched by index to Inventory.Equipments; it only grows,
    /// and extra entries are hidden rather than destroyed.
    /// </summary>
    private readonly List<GuiEquipSlot> _guiEquipSlots = new List<GuiEquipSlot>();
    private GuiActiveSlot[] _guiActiveSlots;

    /// <summary>
    /// Guards CacheGuiElements so the child lookups and the popup callback are assigned only once.
    /// </summary>
    private bool _isCached;

    /// <summary>
    /// The item picked in the list. UpdateButtons, Update and SetCharParametersText all key off
    /// whether it is null.
    /// </summary>
    private GuiEquipSlot _selectedEquipSlot;
    private GuiActiveSlot _selectedActiveSlot;

    public GuiEquipPopup EquipPopup {
      get { return _equipPopup; }
    }

    private GuiEquipPopup _equipPopup;

    /// <summary>
    /// Slot type ids of every item still marked new, filled by InitializeData; an id can repeat,
    /// and only Contains is used on it.
    /// </summary>
    private readonly List<string> _newInfoSlots = new List<string>();

    [SerializeField]
    public GuiCharParameterSpriteSwitcher PowerBG;

    [SerializeField]
    public GuiCharParameterSpriteSwitcher ToughnessBG;

    [SerializeField]
    public GuiCharParameterSpriteSwitcher SpeedBG1;

    [SerializeField]
    public GuiCharParameterSpriteSwitcher SpeedBG2;

    [SerializeField]
    public SkeletonGraphic EquipAnimation;

    private string _equipAnimName;

    /// <summary>
    /// Returns the first equipment slot whose own GameObject is active (activeSelf, not
    /// activeInHierarchy), i.e. one shown by the last active-slot filter, or null.
    /// </summary>
    public GuiEquipSlot GetFirstActiveSlot() {
      return _guiEquipSlots.FirstOrDefault(x => x.gameObject.activeSelf);
    }

    private bool _isInited;
    /// <summary>
    /// Called from every OnShow; the flag makes listener and Spine event registration happen once,
    /// so clicks and completions are not handled twice.
    /// </summary>
    protected void Init() {
      if (_isInited)
        return;

      _isInited = true;
      
      CacheGuiElements();

      InfoButton.onClick.AddListener(OnInfoButtonClick);
      PutOnButton.onClick.AddListener(OnPutOnButtonClick);
      UpgradeButton.onClick.AddListener(OnInfoButtonClick);
      CloseEquipListButton.onClick.AddListener(OnEquipsCloseClick);

      EquipAnimation.Initialize(true);
      EquipAnimation.AnimationState.Complete += OnEquipAnimationComplete;
      
      // Takes the first animation in the skeleton data as the equip effect; the skeleton needs at
      // least one animation, or this line throws.
      _equipAnimName = EquipAnimation.Skeleton.Data.Animations.FirstOrDefault().name;
      UpgradeButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Plays the equip effect once on track 0 at the icon of the item just put on.
    /// _selectedEquipSlot must be non-null.
    /// </summary>
    private void ShowEquipAnimation() {
      EquipAnimation.transform.parent.gameObject.SetActive(true);
      EquipAnimation.transform.position = _selectedEquipSlot.ItemIcon.transform.position;

      EquipAnimation.AnimationState.SetAnimation(0, _equipAnimName ,false);
    }

    /// <summary>
    /// Hides the effect and refreshes the stats. After PutOnSelected the refresh that drops the
    /// preview and shows the new equipped values happens here.
    /// </summary>
    private void OnEquipAnimationComplete(Spine.TrackEntry trackEntry) {
      EquipAnimation.transform.parent.gameObject.SetActive(false);
      SetCharParametersText();
    }

    private void OnSpellsButton() {
      GuiSpellScreen spellScreen = GetComponentInChildren<GuiSpellScreen>(true);
      spellScreen.gameObject.SetActive(true);
    }

    private void CacheGuiElements() {
      if (_isCached)
        return;

      _isCached = true;
      // The first GuiEquipSlot among the children, inactive ones included, serves as the template
      // that CreateSlot clones.
      _equipSlotPrefab = GetComponentInChildren<GuiEquipSlot>(true);
      _guiActiveSlots = GetComponentsInChildren<GuiActiveSlot>(true);
      _equipPopup = GetComponentInChildren<GuiEquipPopup>(true);
      _equipPopup.UpgradeCallback = OnUpgradeEquip;
      // PutOnButton's parent groups the action buttons; UpdateButtons shows and hides it, and
      // Update moves it.
      buttonsParent = PutOnButton.transform.parent as RectTransform;
    }

    /// <summary>
    /// Called by the popup after an upgrade. With no list selection it falls back to the item in
    /// the selected active slot, so _selectedActiveSlot must be set in that case.
    /// </summary>
    private void OnUpgradeEquip() {
      GuiEquipSlot guiVisualEquip = _selectedEquipSlot;
      if (guiVisualEquip == null) {
        guiVisualEquip = _selectedActiveSlot.ConnectedGuiSlot;
      }

      SetEquipSlotData(guiVisualEquip, guiVisualEquip.Equipment);
      SetCharParametersText();
      UpdateButtons();
    }

    /// <summary>
    /// OnShow subscribes and OnHide unsubscribes, so the handlers are attached only while the
    /// screen is visible.
    /// </summary>
    protected override void OnShow() {
      Init();
      Singleton<PlayerManager>.Instance.EquipAmountChanged += OnEquipAmountChanged;
      Singleton<PlayerManager>.Instance.EquipSlotAdded += OnEquipAmountChanged;

      InitializeData();
      EquipmentsList.SetActive(false);
      _selectedEquipSlot = null;
      EquipAnimation.transform.parent.gameObject.SetActive(false);
    }

    protected override void OnHide() {
      Singleton<PlayerManager>.Instance.EquipAmountChanged -= OnEquipAmountChanged;
      Singleton<PlayerManager>.Instance.EquipSlotAdded -= OnEquipAmountChanged;
    }

    private void OnEquipAmountChanged(Equipment equipment) {
      InitializeData();
    }

    private EquipmentInventory Inventory {
      get { return Singleton<PlayerManager>.Instance.EquipmentInventory; }
    }

    /// <summary>
    /// Each pass reuses visual slots by index and creates one only when the index reaches the
    /// list's size. For 5 items and 3 existing slots, i = 3 and 4 create two new ones, and no slots
    /// remain past slotIndex = 5 to hide.
    /// </summary>
    private void InitializeData() {
      int slotIndex = 0;
      _newInfoSlots.Clear();
      for (int i = 0; i < Inventory.Equipments.Count; i++) {
        Equipment eqmt = Inventory.Equipments[i];
        GuiEquipSlot visualSlot = (i == _guiEquipSlots.Count) ? CreateSlot() : _guiEquipSlots[i];
        SetEquipSlotData(visualSlot, eqmt);
        visualSlot.ToggleCallback = OnEquipSlotClick;
        // Any age other than seenInfo counts as new. The item's slot types are gathered so the
        // matching active slots can show a mark too.
        visualSlot.NewMark.enabled = eqmt.Slot.age != TypeOfInfoAge.seenInfo;
        if (visualSlot.NewMark.enabled) {
          foreach (string slotType in visualSlot.Equipment.EquipData.slotTypes) {
            _newInfoSlots.Add(slotType);
          }
        }
        slotIndex++;
      }

      for (int i = slotIndex; i < _guiEquipSlots.Count; i++) {
        _guiEquipSlots[i].gameObject.SetActive(false);
      }

      //InitActiveSlots
      List<sActiveSlot> activeSlots = Inventory.ActiveSlots;
      // Active slots missing from the inventory's ActiveSlots are locked and show the unlock
      // level. The level comes from GetLevelToUpgradeSlots with the slot's array index, so the
      // order of _guiActiveSlots matters.
      for (int i = 0; i < _guiActiveSlots.Length; i++) {
        GuiActiveSlot activeSlot = _guiActiveSlots[i];
        activeSlot.ButtonClick = OnActiveSlotClick;
        sActiveSlot actSlotData = activeSlots.FirstOrDefault(x => x.slotId == activeSlot.SlotId);
        if (actSlotData == null) {
          activeSlot.Lock.enabled = true;
          activeSlot.LockLevel.enabled = true;
          int lvl = Singleton<PlayerLevelsManager>.Instance.GetLevelToUpgradeSlots(i);
          activeSlot.LockLevel.text = string.Format("{0}\r\n{1}", Singleton<LocalizationManager>.Instance.GetTranslation("level"), lvl);

          activeSlot.Cached.interactable = false;
          activeSlot.ConnectedGuiSlot = null;
          activeSlot.NewMark.enabled = false;
        } else {
          activeSlot.Lock.enabled = false;
          activeSlot.LockLevel.enabled = false;
          activeSlot.NewMark.enabled = _newInfoSlots.Contains(activeSlot.SlotId);
          activeSlot.Cached.interactable = true;
          if (string.IsNullOrEmpty(actSlotData.itemId)) {
            activeSlot.ConnectedGuiSlot = null;
          } else {
            // Links the active slot to the visual slot whose item DataId equals the stored itemId;
            // if none matches, the link is null.
            activeSlot.ConnectedGuiSlot = _guiEquipSlots.FirstOrDefault(x => x.Equipment.DataId == actSlotData.itemId);
          }
        }
      }

      SetCharParametersText();
      UpdateButtons();
    }

    /// <summary>
    /// Renames the GameObject only when the item changes, then redraws title, card progress, level
    /// and icon every call so upgrades are picked up.
    /// </summary>
    private void SetEquipSlotData(GuiEquipSlot guiSlot, Equipment equipment) {
      if (guiSlot.Equipment != equipment) {
        guiSlot.Equipment = equipment;
        guiSlot.name = equipment.DataId;
      }

      guiSlot.Title.text = Singleton<LocalizationManager>.Instance.GetEquipName(guiSlot.Equipment.DataId,
        Singleton<PlayerManager>.Instance.MainCharacter.charClass);

      sEquipmentUpgrade upgradeToNextLevel = guiSlot.Equipment.GetNextLevelUpgrade();
      // Progress toward the next level: 3 cards of 5 required shows "3/5", fill 0.6 and the normal
      // color. 5 of 5 or more lights the upgrade marker and uses the full color. With no next
      // upgrade, only the count is shown, with a full bar.
      if (upgradeToNextLevel != null) {
        int currentCard = guiSlot.Equipment.Slot.amount;
        guiSlot.AmountText.text = currentCard + "/" + upgradeToNextLevel.cardsRequired;
        if (currentCard >= upgradeToNextLevel.cardsRequired) {
          guiSlot.UpgradeMarker.enabled = true;
          guiSlot.AmountImage.color = guiSlot.FullProgressBar;
        } else {
          guiSlot.UpgradeMarker.enabled = false;
          guiSlot.AmountImage.color = guiSlot.NormalProgressBar;
        }

        guiSlot.AmountImage.fillAmount = (float) currentCard / upgradeToNextLevel.cardsRequired;
      } else {
        guiSlot.AmountText.text = guiSlot.Equipment.Slot.amount.ToString();
        guiSlot.UpgradeMarker.enabled = false;
        guiSlot.AmountImage.fillAmount = 1f;
        guiSlot.AmountImage.color = guiSlot.NormalProgressBar;
      }

      guiSlot.ItemLevelText.text = guiSlot.Equipment.Slot.level.ToStringInvariant();
      guiSlot.ItemIcon.sprite = Singleton<ResourcesManager>.Instance.GetEquipSprite(guiSlot.Equipment.DataId,
        Singleton<PlayerManager>.Instance.MainCharacter.charClass);
    }

    /// <summary>
    /// Closing the list needs _selectedActiveSlot set. If that slot showed a new mark, every item
    /// fitting it is marked seen, and user data is saved on every close, marked or not.
    /// </summary>
    private void OnEquipsCloseClick() {
      EquipmentsList.gameObject.SetActive(false);
      if (_selectedActiveSlot.NewMark.enabled) {
        // For slot ids containing 4, 5 or 6, the marks on active slots at indices 3, 4 and 5 are
        // all cleared together.
        if (_selectedActiveSlot.SlotId.Contains("4") || _selectedActiveSlot.SlotId.Contains("5") ||
            _selectedActiveSlot.SlotId.Contains("6")) {
          var mark = _guiActiveSlots[3].NewMark;
          _guiActiveSlots[5].NewMark.enabled =
            _guiActiveSlots[4].NewMark.enabled = mark.enabled = false;
        }

        _selectedActiveSlot.NewMark.enabled = false;
        foreach (GuiEquipSlot equipSlot in _guiEquipSlots) {
          if (equipSlot.Equipment.EquipData.slotTypes.Contains(_selectedActiveSlot.SlotId)) {
            equipSlot.Equipment.SlotAge = TypeOfInfoAge.seenInfo;
            equipSlot.NewMark.enabled = equipSlot.Equipment.SlotAge != TypeOfInfoAge.seenInfo;
          }
        }

        Singleton<GuiMenuManager>.Instance.CheckEquipMarker();
      }

      Singleton<PlayerManager>.Instance.UpdateUserData();
      _selectedEquipSlot = null;
      _selectedActiveSlot = null;
      SetCharParametersText();
      UpdateButtons();
    }

    /// <summary>
    /// Appends the clone to _guiEquipSlots, so its index equals the inventory index InitializeData
    /// was at when it asked.
    /// </summary>
    private GuiEquipSlot CreateSlot() {
      GuiEquipSlot slot = _equipSlotPrefab.GetInstanceSameParent(true);
      _guiEquipSlots.Add(slot);
      return slot;
    }

    /// <summary>
    /// An off event only clears the selection when it comes from the selected slot, so the off
    /// event of a previously chosen toggle leaves a newer pick in place.
    /// </summary>
    public void OnEquipSlotClick(GuiEquipSlot guiSlot, bool isOn) {
      if (isOn) {
        _selectedEquipSlot = guiSlot;
      } else if (guiSlot == _selectedEquipSlot) {
        _selectedEquipSlot = null;
      }

      SetCharParametersText();
      UpdateButtons();
    }

    /// <summary>
    /// Shows only items whose slot types include this slot's id, and hides those already placed in
    /// a different active slot. An item placed here or nowhere stays listed.
    /// </summary>
    public void OnActiveSlotClick(GuiActiveSlot guiSlot) {
      EquipmentsList.gameObject.SetActive(true);
      _selectedActiveSlot = guiSlot;
      int visibleItems = 0;
      foreach (GuiEquipSlot slot in _guiEquipSlots) {
        // A toggle left on from an earlier visit would not report the pick below.
        slot.Cached.isOn = false;
        bool isSlotVisible = slot.Equipment.EquipData.slotTypes.Contains(guiSlot.SlotId);
        if (isSlotVisible) {
          sActiveSlot activeSlot = Inventory.ActiveSlots.FirstOrDefault(x => x.itemId == slot.Equipment.DataId);
          if (activeSlot != null && activeSlot.slotId != guiSlot.SlotId) {
            isSlotVisible = false;
          }
        }

        slot.gameObject.SetActive(isSlotVisible);
        if (isSlotVisible) {
          visibleItems++;
        }
      }

      NoItemsAvailable.SetActive(visibleItems == 0);
      SlotTitle.text = Singleton<LocalizationManager>.Instance.GetTranslation(guiSlot.SlotId);

      // Turning on the linked toggle selects the current item, presumably through its
      // ToggleCallback. With no linked item, buttons are refreshed directly, since no toggle event
      // will do it.
      if (guiSlot.ConnectedGuiSlot != null) {
        guiSlot.ConnectedGuiSlot.Cached.isOn = true;
      } else {
        UpdateButtons();
      }
    }

    /// <summary>
    /// When an equipment slot is selected, _selectedActiveSlot must also be non-null. Put On is
    /// hidden when the pick is already in that active slot, and the whole group is hidden while the
    /// popup is open.
    /// </summary>
    public void UpdateButtons() {
      if (_selectedEquipSlot != null && !EquipPopup.IsActive) {
        if (_selectedActiveSlot.ConnectedGuiSlot != _selectedEquipSlot) {
          PutOnButton.gameObject.SetActive(true);
        } else {
          PutOnButton.gameObject.SetActive(false);
        }

        buttonsParent.gameObject.SetActive(true);
        // Disabling and re-enabling the Mask makes Unity redo the masking of its children,
        // covering the buttons just shown.
        EquipsMask.enabled = false;
        EquipsMask.enabled = true;
      } else {
        buttonsParent.gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// Every frame, the button group keeps its own y and z and follows the selected slot's x, so it
    /// stays under the item as the list scrolls.
    /// </summary>
    private void Update() {
      if (_selectedEquipSlot == null)
        return;

      Vector3 pos = buttonsParent.position;
      pos.x = _selectedEquipSlot.transform.position.x;
      buttonsParent.transform.position = pos;
    }

    private void OnPutOffButton() {
      if (_selectedActiveSlot.ConnectedGuiSlot == null)
        return;

      Inventory.PutOff(_selectedActiveSlot.ConnectedGuiSlot.Equipment);
      _selectedActiveSlot.ConnectedGuiSlot = null;
      SetCharParametersText();
      UpdateButtons();
    }

    /// <summary>
    /// Clears every active slot in the inventory and in the GUI links, then refreshes the stats
    /// once at the end.
    /// </summary>
    public void PutOffAllEquip() {
      foreach (GuiActiveSlot activeSlot in _guiActiveSlots) {
        if (activeSlot.ConnectedGuiSlot == null)
          continue;

        Inventory.PutOff(activeSlot.ConnectedGuiSlot.Equipment);
        activeSlot.ConnectedGuiSlot = null;
      }

      SetCharParametersText();
      UpdateButtons();
    }

    /// <summary>
    /// Opening the popup hides the action buttons and marks the item seen, which clears its new
    /// mark at once.
    /// </summary>
    public void OnInfoButtonClick() {
      if (_selectedEquipSlot != null) {
        buttonsParent.gameObject.SetActive(false);
        _equipPopup.Show(_selectedEquipSlot, this);
        _selectedEquipSlot.Equipment.SlotAge = TypeOfInfoAge.seenInfo;
        _selectedEquipSlot.NewMark.enabled = _selectedEquipSlot.Equipment.SlotAge != TypeOfInfoAge.seenInfo;
      }
    }

    public void OnPutOnButtonClick() {
      PutOnSelected();
      ShowEquipAnimation();
    }

    /// <summary>
    /// Any item already in the active slot is put off before the new one is put on, so a slot holds
    /// one item. _selectedActiveSlot and _selectedEquipSlot must both be set.
    /// </summary>
    public void PutOnSelected() {
      if (_selectedActiveSlot.ConnectedGuiSlot != null) {
        Inventory.PutOff(_selectedActiveSlot.ConnectedGuiSlot.Equipment);
      }

      _selectedActiveSlot.ConnectedGuiSlot = _selectedEquipSlot;
      Inventory.PutOn(_selectedEquipSlot.Equipment, _selectedActiveSlot.SlotId);
      _selectedEquipSlot.Equipment.SlotAge = TypeOfInfoAge.seenInfo;
      _selectedEquipSlot.NewMark.enabled = _selectedEquipSlot.Equipment.SlotAge != TypeOfInfoAge.seenInfo;
      UpdateButtons();
    }

    /// <summary>
    /// current is a copy of the main character plus every active item. newChar is the preview: when
    /// the pick differs from the slot's item, it is rebuilt from a fresh copy with the old item's
    /// data swapped for the new, or just added if the slot is empty. Otherwise newChar is current,
    /// and all deltas are 0.
    /// </summary>
    public void SetCharParametersText() {
      PlayerManager pm = Singleton<PlayerManager>.Instance;
      //set current
      sCharacter current = SData.Copy(pm.MainCharacter);
      List<sEquipment> equipsData = Inventory.GetActiveEquipsData();
      current.AddEquipsValues(equipsData);

      //set new
      sCharacter newChar = current;
      if (_selectedEquipSlot != null && _selectedActiveSlot != null &&
          _selectedActiveSlot.ConnectedGuiSlot != _selectedEquipSlot) {
        Equipment eqmt = _selectedEquipSlot.Equipment;
        Equipment oldEqmt = null;
        // The item in the chosen active slot, if any, is swapped for the new one; an empty slot
        // just adds the new one.
        if (_selectedActiveSlot.ConnectedGuiSlot != null) {
          // Looks up the slot's item among the inventory's active items; if the linked item is not
          // found there, the branch below treats the slot as empty and only adds.
          oldEqmt = Inventory.Active.FirstOrDefault(x => x == _selectedActiveSlot.ConnectedGuiSlot.Equipment);
        }
        if (oldEqmt != null && oldEqmt != eqmt) {
          newChar = SData.Copy(pm.MainCharacter);
          equipsData.Remove(oldEqmt.EquipData);
          equipsData.Add(eqmt.EquipData);
          newChar.AddEquipsValues(equipsData);
        } else if (oldEqmt == null) {
          newChar = SData.Copy(pm.MainCharacter);
          equipsData.Add(eqmt.EquipData);
          newChar.AddEquipsValues(equipsData);
        }
      }

      // Each delta is preview minus current and only drives the sprite or color change below. For
      // example, swapping an item with 10 power for one with 14 gives powerDelta = 4.
      float powerDelta = newChar.Power - current.Power;
      int speedDelta = newChar.initiative - current.initiative;
      float toughnessDelta = newChar.Toughness - current.Toughness;

      int damageDelta = newChar.damage.maxDmg - current.damage.maxDmg;
      float accuracyDelta = newChar.Accuracy - current.Accuracy;
      int healthDelta = newChar.health.healthMax - current.health.healthMax;
      float criticalChanceDelta =
        newChar.critical.critHitChance - current.critical.critHitChance;
      float criticalDamageDelta =
        newChar.critical.critHitDamage - current.critical.critHitDamage;
      int defenseDelta = newChar.Defense - current.Defense;
      float resistDelta = newChar.defense.resist - current.defense.resist;
      float stunChanceDelta = newChar.attack.stunChance - current.attack.stunChance;
      float dodgeChanceDelta = newChar.defense.dodgeChance - current.defense.dodgeChance;


      CharPower.text = LocalizationManager.FormatFloat(newChar.Power);
      CharSpeed.text = newChar.initiative.ToString();
      CharToughness.text = LocalizationManager.FormatFloat(newChar.Toughness);

      // Parameters 
      CharDamage.ParameterValue.text = string.Format("{0}-{1}", newChar.damage.minDmg, newChar.damage.maxDmg);
      // Fractions are shown as whole percents rounded up: an accuracy of 0.853 gives 85.3 and
      // shows 86.
      CharAccuracy.ParameterValue.text = string.Format("{0}", Mathf.CeilToInt(newChar.Accuracy * 100));
      CharCriticalChance.ParameterValue.text = string.Format("{0}%", Mathf.CeilToInt(newChar.critical.critHitChance * 100));
      CharCriticalDamage.ParameterValue.text = string.Format("{0}%", Mathf.CeilToInt(newChar.critical.critHitDamage * 100));

      CharStunChance.ParameterValue.text = string.Format("{0}", Mathf.CeilToInt(newChar.attack.stunChance * 100));
      CharHealth.ParameterValue.text = newChar.health.healthMax.ToString();

      CharDefense.ParameterValue.text = string.Format("{0}", Mathf.CeilToInt(newChar.Defense));
      CharDodge.ParameterValue.text = string.Format("{0}", Mathf.CeilToInt(newChar.defense.dodgeChance * 100));
      CharResist.ParameterValue.text = string.Format("{0}%", Mathf.CeilToInt(newChar.defense.resist * 100));

      PowerBG.UpdateView(powerDelta);
      SpeedBG1.UpdateView(speedDelta);
      SpeedBG2.UpdateView(speedDelta);
      ToughnessBG.UpdateView(toughnessDelta);

      CharDamage.UpdateView(damageDelta);
      CharAccuracy.UpdateView(accuracyDelta);
      CharCriticalChance.UpdateView(criticalChanceDelta);
      CharCriticalDamage.UpdateView(criticalDamageDelta);
      CharStunChance.UpdateView(stunChanceDelta);
      CharHealth.UpdateView(healthDelta);
      CharDefense.UpdateView(defenseDelta);
      CharDodge.UpdateView(dodgeChanceDelta);
      CharResist.UpdateView(resistDelta);
    }
  }

  /// <summary>
  /// Swaps an Image's sprite by the sign of a stat delta.
  /// </summary>
  public class GuiCharParameterSpriteSwitcher : AutocachedBehaviour<Image> {
    [SerializeField]
    public Sprite PlusSprite;
    
    [SerializeField]
    public Sprite MinusSprite;
    
    [SerializeField]
    public Sprite NormalSprite;
    
    /// <summary>
    /// Positive shows PlusSprite, negative shows MinusSprite, and exactly zero, or NaN, shows
    /// NormalSprite. For 0.01 the result is PlusSprite.
    /// </summary>
    public void UpdateView(float delta) {
      if (delta > 0) {
        Cached.sprite = PlusSprite;
      } else if ( delta < 0) {
        Cached.sprite = MinusSprite;
      }
      else {
        Cached.sprite = NormalSprite;
      }
    }
  }
}
