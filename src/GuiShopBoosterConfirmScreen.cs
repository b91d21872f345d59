/*
 * Runs the booster confirm popup and its Spine animations. Show fills the per-rarity card counts,
 * title and price, stores the callbacks and starts a coloured booster intro. When that intro ends,
 * the booster loops its idle animation and the screen Animator plays its close intro state. After
 * a confirmed purchase the shop calls OpenBooster, which plays the open animation and lists the
 * booster's contents in reused part objects; when the open animation ends, the Animator moves to
 * its open intro state. Particles are turned off while the popup is shown and turned back on in
 * Hide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiShopBoosterConfirmScreen : MonoBehaviour
    {
        public Button YesButton;
        public Button NoButton;
        public Button CloseButton;
        private Action yesButtonCallback;
        private Action noButtonCallback;
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI PriceText;
        public Image CurrencyIcon;
        public GuiBoosterCradsInfo CommonInfo;
        public GuiBoosterCradsInfo UncommonInfo;
        public GuiBoosterCradsInfo RareInfo;
        public GuiBoosterCradsInfo LegendaryInfo;

        public GuiBoosterPart EquipPrefab;

        public SkeletonGraphic BoosterAnimation;
        public SkeletonGraphic BoosterOpenAnimation;
        public Animator ScreenAnimator;

        /// <summary>
        /// The intro names are matched again in OnBoosterAnimationComplete, so renaming one here
        /// changes which completion starts its idle loop.
        /// </summary>
        private const string ORANGE_INTRO = "booster_orange_intro";
        private const string ORANGE_IDLE = "booster_orange_idle";
        private const string GREEN_INTRO = "booster_green_intro";
        private const string GREEN_IDLE = "booster_green_idle";
        private const string BLUE_INTRO = "booster_blue_intro";
        private const string BLUE_IDLE = "booster_blue_idle";
        private const string BOOSTER_OPEN = "booster_open";
        private const string SCREEN_CLOSE_INTRO = "BoosterScreenCloseIntro";
        private const string SCREEN_CLOSE_IDLE = "BoosterScreenCloseIdle";
        private const string SCREEN_OPEN_INTRO = "BoosterScreenOpenIntro";
        private const string SCREEN_OPEN_IDLE = "BoosterScreenOpenIdle";
        private const string SCREEN_INTRO = "BoosterScreenIntro";

        /// <summary>
        /// Makes the Spine setup and the Complete subscriptions happen only once; a second
        /// subscription would run each completion handler twice.
        /// </summary>
        private bool isBoosterInited;

        sShopItem boosterShopItem;

        /// <summary>
        /// Pool of part views that are reused by index and never destroyed.
        /// </summary>
        List<GuiBoosterPart> guiEquips = new List<GuiBoosterPart>();

        private void Awake()
        {
            YesButton.onClick.AddListener(OnYesButton);
            NoButton.onClick.AddListener(OnNoButton);
            CloseButton.onClick.AddListener(OnCloseButton);
        }

        /// <summary>
        /// Runs from Show on every opening but returns early after the first time.
        /// </summary>
        private void InitBoosterAnimations()
        {
            if (isBoosterInited)
            {
                return;
            }
            isBoosterInited = true;

            // The open animation stays hidden until OpenBooster activates it.
            BoosterOpenAnimation.gameObject.SetActive(false);
            BoosterOpenAnimation.Initialize(true);
            BoosterAnimation.Initialize(true);

            BoosterOpenAnimation.AnimationState.Complete += OnBoosterOpenAnimationComplete;
            BoosterAnimation.AnimationState.Complete += OnBoosterAnimationComplete;
        }

        private void OnBoosterOpenAnimationComplete(Spine.TrackEntry trackEntry)
        {
            ScreenAnimator.Play(SCREEN_OPEN_INTRO);
        }

        private void InitBoosterAnimation(GuiShop.TypeOfBoosterAnimation boosterType)
        {
            // Starts the screen Animator at its intro state and plays the chosen colour's intro
            // once, without looping, on track 0. A value not listed plays no booster animation.
            ScreenAnimator.Play(SCREEN_INTRO);
            switch (boosterType)
            {
                case GuiShop.TypeOfBoosterAnimation.blue:
                    BoosterAnimation.AnimationState.SetAnimation(0, BLUE_INTRO, false);
                    break;
                case GuiShop.TypeOfBoosterAnimation.green:
                    BoosterAnimation.AnimationState.SetAnimation(0, GREEN_INTRO, false);
                    break;
                case GuiShop.TypeOfBoosterAnimation.orange:
                    BoosterAnimation.AnimationState.SetAnimation(0, ORANGE_INTRO, false);
                    break;
                default:
                    break;
            }
        }

        public void OpenBooster(BoosterConfigManager.Booster booster)
        {
            BoosterOpenAnimation.gameObject.SetActive(true);
            BoosterOpenAnimation.AnimationState.SetAnimation(0, BOOSTER_OPEN, false);

            InitGuiEquips(booster);
        }

        /// <summary>
        /// Writes each entry of booster.GetAll into part i, then clears parts left over from an
        /// earlier, larger booster. With 5 parts from before and 3 entries now, parts 0 to 2 get
        /// the new entries and parts 3 and 4 get null.
        /// </summary>
        private void InitGuiEquips(BoosterConfigManager.Booster booster)
        {
            var all = booster.GetAll();
            for (int i = 0; i < all.Count; i++)
            {
                var item = all[i];
                var guiPart = CreateGuiEquip(i);
                guiPart.ItemAmount = item;
            }

            for (int i = all.Count; i < guiEquips.Count; i++)
            {
                guiEquips[i].ItemAmount = null;
            }
        }

        /// <summary>
        /// Returns the pooled part at index, or clones EquipPrefab under the same parent and
        /// appends it. InitGuiEquips asks for indexes in order, so a new clone always lands at the
        /// index asked for.
        /// </summary>
        private GuiBoosterPart CreateGuiEquip(int index)
        {
            if (index < guiEquips.Count)
            {
                return guiEquips[index];
            }

            var clone = EquipPrefab.GetInstanceSameParent<GuiBoosterPart>(false);
            guiEquips.Add(clone);

            return clone;
        }

        void OnBoosterAnimationComplete(Spine.TrackEntry trackEntry)
        {
            // Each intro hands over to its looping idle and then shows the screen content. Every
            // other animation, including completions of the idle loops, returns at the default
            // case, so ShowScreenContent runs once per intro.
            switch (trackEntry.Animation.Name)
            {
                case BLUE_INTRO:
                    BoosterAnimation.AnimationState.SetAnimation(0, BLUE_IDLE, true);
                    break;
                case GREEN_INTRO:
                    BoosterAnimation.AnimationState.SetAnimation(0, GREEN_IDLE, true);
                    break;
                case ORANGE_INTRO:
                    BoosterAnimation.AnimationState.SetAnimation(0, ORANGE_IDLE, true);
                    break;
                default:
                    return;
            }
            ShowScreenContent();
        }

        void ShowScreenContent()
        {
            ScreenAnimator.Play(SCREEN_CLOSE_INTRO);
        }

        public void Show(GuiShopItem item, BoosterConfigManager.Booster booster, Action yesCallback, Action noCallback)
        {
            gameObject.SetActive(true);

            // The item is kept so OnYesButton can check affordability against it.
            boosterShopItem = item.ShopItem;

            GuiMenuManager.Instance.DisableParticles();

            InitBoosterAnimations();

            SetQuantity(CommonInfo, booster.commonCount);
            SetQuantity(UncommonInfo, booster.uncommonCount);
            SetQuantity(RareInfo, booster.rareCount);
            SetQuantity(LegendaryInfo, booster.legendaryCount);

            TitleText.text = LocalizationManager.Instance.GetTranslation(item.ShopItem.dataId);
            // If the button has no currency icon, the sprite from the previous showing stays.
            if (item.CurrencyIcon != null)
            {
                CurrencyIcon.sprite = item.CurrencyIcon.sprite;
            }
            PriceText.text = item.Price.text;
            yesButtonCallback = yesCallback;
            noButtonCallback = noCallback;

            // The buttons are enabled again here because a confirmed purchase left them disabled.
            YesButton.interactable = true;
            NoButton.interactable = true;

            // BoosterType comes from the clicked button, not from the booster config.
            InitBoosterAnimation(item.BoosterType);
        }

        private void SetQuantity(GuiBoosterCradsInfo guiInfo, int cardsCount)
        {
            // A count of 0 or below hides the row; a count of 3 shows "x3".
            if (cardsCount <= 0)
            {
                guiInfo.gameObject.SetActive(false);
                return;
            }
            guiInfo.AmountText.text = "x" + cardsCount;
            guiInfo.gameObject.SetActive(true);
        }
        void OnYesButton()
        {
            // If the player cannot afford the item, the no-money popup is shown for the first
            // price entry's currency with Hide passed to it, and no callback runs.
            if (!PlayerManager.Instance.CanAfford(boosterShopItem))
            {
                var price = boosterShopItem.price.First();

                GuiNoMoneyMenuPopup.Instance.Show(price.currencyId, Hide);
            }
            else
            {
                // Disabling both buttons blocks a second purchase while the booster opens; the
                // screen stays visible so OpenBooster can play on it.
                YesButton.interactable = false;
                NoButton.interactable = false;
                if (yesButtonCallback != null)
                {
                    yesButtonCallback();
                }
            }
        }

        public void Hide()
        {
            GuiMenuManager.Instance.EnableParticles();
            gameObject.SetActive(false);
        }

        void OnCloseButton()
        {
            // Closing hides the popup without calling the no callback, so the shop's clicked is
            // not cleared.
            Hide();
        }

        void OnNoButton()
        {
            Hide();
            if (noButtonCallback != null)
            {
                noButtonCallback();
            }
        }

    }

}
