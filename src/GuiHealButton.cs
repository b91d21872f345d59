/*
 * A rest-zone card for one party member: it shows the character's idle animation and health bar
 * and sells a heal or, for a dead character, a revive. Setting the character triggers
 * OnCharacterChanged, which sets up the view. UpdateView picks the mode and price from the
 * character's state. OnClick applies the health from the item's JSON data and then charges through
 * ShopManager, or offers a currency pack when the player cannot pay.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BAT
{
    public class GuiHealButton : GuiCharacterElement
    {
        public Spine.Unity.SkeletonGraphic CharacterView;
        public GuiParameterStretchBar HealthValue;

        sShopItem healItem;
        sShopItem recoveryItem;
        RectTransform transf;

        public TextMeshProUGUI CostText;
        public TextMeshProUGUI ButtonTitleText;

        Button button;
        /// <summary>
        /// Found lazily among children, including inactive ones, so Awake can wire it before the
        /// button is ever shown.
        /// </summary>
        public Button Button
        {
            get
            {
                if (button == null)
                    button = GetComponentInChildren<Button>(true);
                return button;
            }
        }

        public RectTransform Transf
        {
            get
            {
                if (transf == null)
                    transf = (RectTransform)transform;
                return transf;
            }
        }

        public struct Amount
        {
            public int amount;
        }

        /// <summary>
        /// Revive price and data come from the "heal_character" catalog entry, cached in healItem
        /// on first use.
        /// </summary>
        protected sShopItem ReviveItem
        {
            get
            {
                if (healItem == null)
                    healItem = Singleton<ShopManager>.Instance.GetGeneral("heal_character");

                return healItem;
            }
        }

        /// <summary>
        /// Healing a living character uses "restore_health", cached in recoveryItem.
        /// </summary>
        protected sShopItem HealItem
        {
            get
            {
                if (recoveryItem == null)
                    recoveryItem = Singleton<ShopManager>.Instance.GetGeneral("restore_health");

                return recoveryItem;
            }
        }

        protected override void OnCharacterChanged()
        {
            base.OnCharacterChanged();

            if (Character == null)
            {
                gameObject.SetActive(false);
                return;
            }

            name = Character.CharacterName;

            CharacterView.skeletonDataAsset = Character.Animation.skeletonDataAsset;
            CharacterView.startingAnimation = Character.View.IdleAnim;
            CharacterView.startingLoop = true;
            // Initialize(true) rebuilds the skeleton from the new data asset before the idle loop
            // is set on track 0.
            CharacterView.Initialize(true);
            CharacterView.AnimationState.SetAnimation(0, Character.View.IdleAnim, true);

            // A per-button copy of the material keeps the fill changes in UpdateView from reaching
            // other views that share it.
            CharacterView.material = Instantiate(CharacterView.material);


            UpdateView();
        }

        /// <summary>
        /// Character is null until assigned, so enabling the card before assignment does not redraw
        /// it.
        /// </summary>
        void OnEnable()
        {
            if (Character != null)
                UpdateView();
        }

        void UpdateView()
        {
            var isAlive = Character.IsAlive;

            // The buy button is hidden only at exactly full health, so a dead character, being
            // below max, still gets it.
            if (Character.CurrentHealth == Character.Health.healthMax)
                Button.gameObject.SetActive(false);
            else
                Button.gameObject.SetActive(true);

            if (isAlive)
            {
                HealthValue.transform.parent.gameObject.SetActive(true);
                HealthValue.SetValueAnimated(Character.NormalizedHealth);

                var cost = HealItem.price.First().amount.ToString();
                var translation = Singleton<LocalizationManager>.Instance.GetTranslation("heal");
                ButtonTitleText.text = translation;

                // A fill phase of 0 clears the red fill a dead state may have left on this
                // material copy.
                CharacterView.material.SetFloat("_FillPhase", 0);



                CostText.text = cost;
            }
            else
            {
                HealthValue.transform.parent.gameObject.SetActive(false);

                var cost = ReviveItem.price.First().amount.ToString();
                var translation = Singleton<LocalizationManager>.Instance.GetTranslation("revive");
                ButtonTitleText.text = translation;

                // A dead character gets a fill phase of 0.7 with a red fill colour.
                CharacterView.material.SetFloat("_FillPhase", 0.7f);
                CharacterView.material.SetColor("_FillColor",Color.red);

                CostText.text = cost;
            }

        }

        private void Awake()
        {
            Button.onClick.AddListener(OnClick);
        }
        
        void OnClick()
        {
            if(Character.IsAlive)
            {
                if (Singleton<PlayerManager>.Instance.CanAfford(HealItem))
                {
                    // itemData is JSON with an amount field; for example, {"amount":30} changes
                    // health by 30. CanAfford is checked first, and health changes before
                    // BuyForVirtural charges.
                    var ammount = JsonUtility.FromJson<Amount>(HealItem.itemData);
                    Character.ModifyHealth(ammount.amount);
                    Character.RemoveNegativeEffects();

                    Singleton<ShopManager>.Instance.BuyForVirtural(Singleton<PlayerManager>.Instance, HealItem);
                    
                    UpdateView();

                    Singleton<GameSoundManager>.Instance.PlaySound("recovery_btn", TypeOfSound.ui);
                }
                else
                {
                    // When the player is short, the popup offers the pack ShopManager picks for
                    // the first price entry.
                    var currencyPack = Singleton<ShopManager>.Instance.GetRequiredCurrencyPack(
                    Singleton<PlayerManager>.Instance, HealItem.price.First());
                    Singleton<GuiNoMoneyPopup>.Instance.Show(currencyPack);
                }
            }
            else 
            {
                if (Singleton<PlayerManager>.Instance.CanAfford(ReviveItem))
                {
                    var ammount = JsonUtility.FromJson<Amount>(ReviveItem.itemData);
                    Character.ModifyHealth(ammount.amount);
                    Character.RemoveNegativeEffects();
                    // Revive adds OnAlive to the heal steps and is charged with the revive entry
                    // through its cached field healItem.
                    Character.OnAlive();

                    Singleton<ShopManager>.Instance.BuyForVirtural(Singleton<PlayerManager>.Instance, healItem);

                    UpdateView();

                    Singleton<GameSoundManager>.Instance.PlaySound("heal_btn", TypeOfSound.ui);
                }
                else
                {
                    var currencyPack = Singleton<ShopManager>.Instance.GetRequiredCurrencyPack(
                    Singleton<PlayerManager>.Instance, ReviveItem.price.First());
                    Singleton<GuiNoMoneyPopup>.Instance.Show(currencyPack);
                }
            }            
        }
    }
}
