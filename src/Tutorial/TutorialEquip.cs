/*
 * Two soft-tutorial steps act on the character screen: one keeps its first active equip slot and
 * clicks it on finish, the other runs the equip popup's upgrade and logs an analytics event.
 */
using BAT;
using UnityEngine.UI;

namespace BAT.Tutorial
{
	public class TutorialEquipSelectEquipment : TutorialSoftScreen
	{
		private GuiEquipSlot guiSlot;
		protected override void OnShow()
		{
			base.OnShow();
			guiSlot = Singleton<GuiCharacterScreen>.Instance.GetFirstActiveSlot();
			ElementsToCopy.Add(guiSlot.gameObject);
		}

		protected override void OnFinishButton()
		{
			// guiSlot is only set in OnShow, so this relies on OnShow having run first.
			Singleton<GuiCharacterScreen>.Instance.OnEquipSlotClick(guiSlot, true);
			base.OnFinishButton();
		}

	}

	public class TutorialEquipUpgrade : TutorialSoftScreen
	{
		protected override void OnFinishButton()
		{
			Singleton<GuiCharacterScreen>.Instance.EquipPopup.Upgrade();
			AnalyticsWrapper.TutorialEvent("equipments_upgrade_button", false);
			base.OnFinishButton();
		}

	}
}
