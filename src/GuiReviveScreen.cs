/*
 * Offers to revive the player's whole battle team. On show it takes the heal_character shop item,
 * scales its price by team size, displays the first price and stops auto battle. Revive either
 * opens the no-money popup with a pack for the missing currency, or buys the item, revives each
 * character, resumes combat and returns to the battle controls screen.
 */
namespace BAT
{
	using System.Linq;
	using TMPro;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;

	public class GuiReviveScreen : GuiScreen<GuiReviveScreen>
	{
		[Space]
	public	Button			ReviveButton;
	public	 Button			CancelButton;
	public	 TextMeshProUGUI	PriceText;
	public	 Image			PriceIcon;
		sShopItem reviveItem;


		protected override void Awake()
		{
			base.Awake();
			ReviveButton.onClick.AddListener(OnRevive);
			CancelButton.onClick.AddListener(OnCancel);
		}

		protected override void OnShow()
		{
			var field = CombatManager.Instance.PlayerField;
			var characters = field.BattleCommand;
			int count = characters.Count;
			// Prices are scaled on the object SData.Copy returns: a price of 10 with three
			// characters becomes 30.
			reviveItem = SData.Copy(ShopManager.Instance.GetShopItem("heal_character"));
			foreach (var curr in reviveItem.price)
			{
				curr.amount *= count;
			}
			var canAfford = PlayerManager.Instance.CanAfford(reviveItem);
			if (!canAfford)
			{
			}

			// Only the first price entry is shown.
			var virtPrice = reviveItem.price.FirstOrDefault();
			PriceText.text = virtPrice.amount.ToString();

			EnableBlur();

			CombatManager.Instance.StartAutoBattle(false);
		}

		void ShowLooseScreen()
		{
		}

		void OnRevive()
		{
			var characters = CombatManager.Instance.PlayerField.BattleCommand;
			if (!PlayerManager.Instance.CanAfford(reviveItem))
			{
				var curr = reviveItem.price.First();
				var pack = ShopManager.Instance.GetRequiredCurrencyPack(PlayerManager.Instance, curr);
				GuiNoMoneyPopup.Instance.Show(pack);
				return;
			}

			ShopManager.Instance.BuyForVirtural(PlayerManager.Instance, reviveItem);
			foreach (var ch in characters)
			{
				// Every character in the battle command is revived with 0.5 passed to Revive.
				ch.Revive(0.5f);
			}
			CombatManager.Instance.TryToResume();

			DisableBlur();
			GuiMissionManager.Instance.CurrentScreen = GuiBattleControlsScreen.Instance;
		}

		void OnCancel()
		{
			CombatManager.Instance.CancelRevive();
		}
	}
}
