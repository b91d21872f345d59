/*
 * The first time the menu is enabled, binds each blessing button under it to the blessing at the
 * same index in the game constants. A click tries a virtual-currency purchase. On success the
 * button is locked and the blessing is applied to the first living unit of the player's command.
 * Otherwise a popup shows the currency pack needed for the first price.
 */
using System.Linq;
using UnityEngine;
using BAT.Backend;

namespace BAT
{
    public class GuiBlessingMenu : Singleton<GuiBlessingMenu>
    {
        private GuiBlessingButton[] guiElements;

        private bool isInited;

        void OnEnable()
        {
            Init();
        }

        private void Init()
        {
            // Binding happens only once, so later enables keep the existing buttons and their
            // state.
            if (isInited) return;
            isInited = true;

            guiElements = GetComponentsInChildren<GuiBlessingButton>(true);

            var blessings = Singleton<GameConstsManager>.Instance.Blessings;

            // Blessings are indexed by button position, so the constants need at least as many
            // entries as there are buttons.
            for (int i = 0, count = guiElements.Length; i < count; i++)
            {
                var guiEl = guiElements[i];
                var blessing = SData.Copy(blessings[i]);
                blessing.Init();
                guiEl.Init(blessing, OnItemClick);

            }

        }

        private void OnItemClick(GuiBlessingButton guiEl)
        {
            if (Singleton<ShopManager>.Instance.BuyForVirtural(Singleton<PlayerManager>.Instance, guiEl.BlessingShopItem))
            {
                guiEl.ActiveView();
                var players = Singleton<GameManager>.Instance.Mission.PlayerCommand;
                var target = players.First(x => x.IsAlive);
                // The target's own field is passed as both field arguments.
                var attackData = new AttackData(target, target.Field, target.Field);
                guiEl.Blessing.Apply(attackData);
            }
            else
            {
                var requered = Singleton<ShopManager>.Instance.GetRequiredCurrencyPack(Singleton<PlayerManager>.Instance, guiEl.BlessingShopItem.price.First());
                Singleton<GuiNoMoneyPopup>.Instance.Show(requered);
            }
        }
    }
}
