/*
 * Binds a Toggle to a boolean player setting under SettingKey: it reloads the stored value,
 * defaulting to false, each time it is enabled and saves every change.
 */
namespace BAT
{
	using UnityEngine;
	using UnityEngine.UI;

	public class GuiSettingsToggle : AutocachedBehaviour<Toggle>
	{
		public string			SettingKey;

		void Awake()
		{
			Cached.onValueChanged.AddListener(OnValueChanged);
		}

		void OnEnable()
		{
			Cached.isOn = PlayerManager.Instance.GetSetting(SettingKey, false);
		}

		void OnValueChanged(bool isOn)
		{
			PlayerManager.Instance.SetSetting(SettingKey, isOn);
		}
	}
}
