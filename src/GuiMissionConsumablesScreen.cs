/*
 * A mission screen that shows the player's consumable inventory. A click hides the screen and then
 * passes the slot to ConsumableSlotClickCallback, a long click opens the info panel for that slot,
 * and the inventory's close button hides the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using BAT.Backend;

namespace BAT
{
	public class GuiMissionConsumablesScreen : GuiScreen<GuiMissionConsumablesScreen>
	{
		public GuiConsumableInvetory ConsumableInventory;
		public System.Action<GuiConsumableSlot> ConsumableSlotClickCallback;
		public GuiConsumableInfo ConsumableInfo;
		public GameObject NoItems;

		protected override void Awake()
		{
			base.Awake();
			ConsumableInventory.CloseButton.onClick.AddListener(OnCloseButton);
		}

		protected override void OnShow()
		{
			base.OnShow();
			ConsumableInventory.Init(Singleton<PlayerManager>.Instance.ConsInventory, OnConsumableSlotClick, OnConsumableSlotLongClick);
			// The notice checks the raw slot count, so empty slots still count as items here.
			NoItems.SetActive(Singleton<PlayerManager>.Instance.ConsInventory.slots.Count == 0);
		}

		private void OnCloseButton()
		{
			Hide();
		}

		private void OnConsumableSlotClick(GuiConsumableSlot slot)
		{
			Hide();
			if (ConsumableSlotClickCallback != null) ConsumableSlotClickCallback(slot);
		}

		private void OnConsumableSlotLongClick(GuiConsumableSlot slot)
		{
			ConsumableInfo.Show(slot);
		}
	}
}
