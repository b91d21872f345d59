/*
 * Shows current life energy, a countdown to the next point and a buy button that refills energy to
 * the maximum using the shop item refill_life_energy. While the screen is shown, a coroutine
 * refreshes the bar and timer once a second until energy is full. On hide it may ask the player to
 * enable local notifications, moving the notification state forward each time they refuse.
 */
using BAT.Backend;
using BAT.LocalNotifications;
using System;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
public class GuiNoEnergyScreen : GuiScreen<GuiNoEnergyScreen>
{
	public Image EnergyValueImage;
	public TextMeshProUGUI EnergyValueText;
	public TextMeshProUGUI PriceText;
	public TextMeshProUGUI Timer;
	public GameObject TimerTitle;
	public Button CloseButton;
	public Button BuyButton;
	public float FullFontScale = 2f;

	private sShopItem refillEnergy;

	private float _fontSize;

	private bool _isInited;

	/// <summary>
	/// The shop item is looked up on first use and cached once it is non-null.
	/// </summary>
	protected sShopItem RefillEnergy
	{
		get
		{
			if (refillEnergy == null)
			{
				refillEnergy = Singleton<ShopManager>.Instance.GetShopItem("refill_life_energy");
			}
			return refillEnergy;
		}
	}

	private void Init()
	{
		if (_isInited)
		{
			return;
		}
		_isInited = true;
		CloseButton.onClick.AddListener(OnCloseButton);
		BuyButton.onClick.AddListener(OnBuyButton);
		// The timer's base font size is stored on the first show, before UpdateValue can enlarge
		// it for the full state.
		_fontSize = Timer.fontSize;
	}

	protected override void OnShow()
	{
		Init();
		base.OnShow();
		// Any earlier update loop is stopped, so showing the screen twice does not run two loops.
		StopAllCoroutines();
		StartCoroutine(UpdateValue());
		int currentLifeEnergy = Singleton<PlayerManager>.Instance.CurrentLifeEnergy;
		int maxLifeEnergy = Singleton<PlayerManager>.Instance.MaxLifeEnergy;
		// Buying is offered only while energy is below the maximum.
		bool active = currentLifeEnergy < maxLifeEnergy;
		BuyButton.gameObject.SetActive(active);
		// Only the hard-currency price is shown, and without one the label reads 0.
		CurrencyAmount currencyAmount = RefillEnergy.price.FirstOrDefault((CurrencyAmount x) => x.currencyId == "hard");
		if (currencyAmount == null)
		{
			PriceText.text = 0.ToString();
		}
		else
		{
			PriceText.text = currencyAmount.amount.ToString();
		}
	}

	private IEnumerator UpdateValue()
	{
		Timer.enabled = true;
		TimerTitle.SetActive(true);
		while (true)
		{
			PlayerManager player = Singleton<PlayerManager>.Instance;
			int current = player.CurrentLifeEnergy;
			int max = player.MaxLifeEnergy;
			EnergyValueImage.fillAmount = (float)current / max;
			EnergyValueText.text = current.ToString();
			if (current == max)
			{
				TimerTitle.SetActive(false);
				Timer.text = Singleton<LocalizationManager>.Instance.GetTranslation("full");
				Timer.fontSize = _fontSize * FullFontScale;
				yield break;
			}
			// The wait is the missing fraction of the next point times the seconds per point,
			// rounded up. For example, 3.4 energy at 300 seconds per point gives 0.6 * 300 = 180
			// s, shown as 03:00.
			float nextPoint = current + 1;
			float timeLeft = nextPoint - player.CurrentLifeEnergyF;
			float speed = Singleton<GameConstsManager>.Instance.LifeEnergySecondsCost;
			float timeForEnergyF = timeLeft * speed;
			int toNextSeconds = Mathf.CeilToInt(timeForEnergyF);
			TimeSpan ts = TimeSpan.FromSeconds(toNextSeconds);
			Timer.fontSize = _fontSize;
			Timer.text = $"{ts:mm}:{ts:ss}";
			yield return new WaitForSeconds(1f);
		}
	}

	protected override void OnHide()
	{
		base.OnHide();
		StopAllCoroutines();
		// The prompt appears only in the states not_initialized and canceled1. Declining moves
		// them to canceled1 and then canceled2, so a player who keeps declining is asked twice at
		// most.
		if (Singleton<LocalNotificationsManager>.Instance.State == LocalNotificationsState.not_initialized || Singleton<LocalNotificationsManager>.Instance.State == LocalNotificationsState.canceled1)
		{
			string translation = Singleton<LocalizationManager>.Instance.GetTranslation("enableLocalNotificationTitle");
			string message = Singleton<LocalizationManager>.Instance.GetTranslation("enableLocalNotificationMessage");
			Singleton<GuiConfirmPopup>.Instance.Show(translation, message, null, OnLocalPNConfirm);
		}
	}

	private void OnCloseButton()
	{
		Hide();
	}

	private void OnLocalPNConfirm(bool result)
	{
		if (result)
		{
			Singleton<LocalNotificationsManager>.Instance.InitNotifications();
			Singleton<LocalNotificationsManager>.Instance.State = LocalNotificationsState.accepted;
		}
		else if (Singleton<LocalNotificationsManager>.Instance.State == LocalNotificationsState.not_initialized)
		{
			Singleton<LocalNotificationsManager>.Instance.State = LocalNotificationsState.canceled1;
		}
		else if (Singleton<LocalNotificationsManager>.Instance.State == LocalNotificationsState.canceled1)
		{
			Singleton<LocalNotificationsManager>.Instance.State = LocalNotificationsState.canceled2;
		}
	}

	private void OnBuyButton()
	{
		PlayerManager playerManager = Singleton<PlayerManager>.Instance;
		int currentLifeEnergy = Singleton<PlayerManager>.Instance.CurrentLifeEnergy;
		int maxLifeEnergy = Singleton<PlayerManager>.Instance.MaxLifeEnergy;
		// num is the missing energy, so a purchase adds exactly enough to reach the maximum, and
		// at full energy nothing happens.
		int num = maxLifeEnergy - currentLifeEnergy;
		if (num > 0)
		{
			if (playerManager.CanAfford(RefillEnergy))
			{
				Singleton<ShopManager>.Instance.BuyForVirtural(playerManager, RefillEnergy);
				Singleton<PlayerManager>.Instance.AddLifeEnergy(num, RefillEnergy.dataId, RefillEnergy.dataId);
				Hide();
			}
			else
			{
				// Without enough currency, the no-money popup opens for the currency of the first
				// price entry and this screen closes.
				CurrencyAmount currencyAmount = RefillEnergy.price.First();
				Singleton<GuiNoMoneyMenuPopup>.Instance.Show(currencyAmount.currencyId, null);
				Hide();
			}
		}
	}
}
}
