/*
 * Lets the player choose the configs version and whether to skip the tutorial. On the first
 * Show(callback), Init clones the first child Toggle once for each TypeOfConfigs value into the
 * same group. It labels each clone with the value's name, maps toggle to value and turns on the
 * one matching the current version. Turning a toggle on writes its value to GameManager, and
 * closing hides the screen and runs the callback.
 */
namespace BAT
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using BAT.Tutorial;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class GuiSelectConfigsScreen : GuiScreen<GuiSelectConfigsScreen>
	{
		Dictionary<Toggle, TypeOfConfigs> versionToggles = new Dictionary<Toggle, TypeOfConfigs>();
		ToggleGroup toggleGroup;
		Action callback;
		public Toggle SkipTutorialToggle;
		private bool isInited;

		void Start()
		{
			var closeBtn = GetComponentInChildren<Button>(true);
			closeBtn.onClick.AddListener(OnClose);
		}

		public void Show(Action closeCallback)
		{
			Show();
			// The callback is replaced on every Show, while Init builds the toggles only once.
			callback = closeCallback;
			Init();
		}

		void Init()
		{
			if (isInited)
				return;

			isInited = true;
			SkipTutorialToggle.isOn = TutorialManager.IsIgnoreTutorial;
			SkipTutorialToggle.onValueChanged.AddListener(isOn => TutorialManager.IsIgnoreTutorial = isOn);

			var originToggle = GetComponentInChildren<Toggle>(true);
			toggleGroup = originToggle.group;
			var values = Extensions.GetEnumValues<TypeOfConfigs>(typeof(TypeOfConfigs));
			Toggle selected = null;
			for (int i = 0; i < values.Length; i++)
			{
				var version = values[i];
				var toggle = originToggle.GetInstanceSameParent(true);
				toggle.name = version.ToString();
				toggle.group = toggleGroup;
				toggle.onValueChanged.AddListener(OnToggleClick);
				var text = toggle.GetComponentInChildren<TextMeshProUGUI>(true);
				text.text = toggle.name;
				versionToggles.Add(toggle, version);
				if (version == GameManager.Instance.ConfigsVersion)
					selected = toggle;
			}

			selected.isOn = true;
		}

		void OnClose()
		{
			Hide();
			if(callback != null)
				callback();
		}

		void OnToggleClick(bool isOn)
		{
			// Only the toggle being turned on acts, and the group reports it as the active one to
			// look up in the map.
			if(isOn)
			{
				var activeToggle = toggleGroup.ActiveToggles().FirstOrDefault();
				GameManager.Instance.ConfigsVersion = versionToggles[activeToggle];
			}
		}
	}
}
