/*
 * Soft-tutorial step that finishes when its target toggle is switched on, then turns on the
 * command-mode toggle of the select-command screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BAT.Tutorial
{
	public class TutorialFourthSlot : TutorialSoftScreen
	{
		public Toggle TargetToggle;

		protected override void OnShow()
		{
			base.OnShow();
			TargetToggle.onValueChanged.AddListener(isOn =>
			{
				if (isOn) OnFinishButton();
			});
		}

		protected override void OnFinishButton()
		{
			base.OnFinishButton();
			Singleton<GuiSelectCommandScreen>.Instance.CommandModeToggle.isOn = true;
		}
	}
}
