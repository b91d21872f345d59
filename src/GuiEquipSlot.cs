/*
 * Holds one equipment entry and the widgets that GuiEquipPopup reads from it, and passes each
 * change of its toggle, together with itself, to ToggleCallback when one is set.
 */
namespace BAT
{
	using System;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class GuiEquipSlot : AutocachedBehaviour<Toggle>
	{
	public	 Equipment		Equipment;
	public	 Image			ItemIcon;
	public	 TextMeshProUGUI	ItemLevelText;
	public	 TextMeshProUGUI	AmountText;
	public	 Image			AmountImage;
	public	 TextMeshProUGUI	Title;
	public	 Image			UpgradeMarker;
	public	 Action<GuiEquipSlot, bool> ToggleCallback;
	[Space]
	public	 Image			NewMark;
		public Color NormalProgressBar = Color.blue;
		public Color FullProgressBar = Color.green;

		void Awake()
		{
			Cached.onValueChanged.AddListener(OnToggleChanged);
		}

		void OnToggleChanged(bool isOn)
		{
			if (ToggleCallback != null)
				ToggleCallback(this, isOn);
		}
	}
}
