/*
 * Sends the player to the store page. On its first show it wires the first child Button, inactive
 * ones included, to open the Google Play listing built from the running app's identifier.
 */
namespace BAT
{
	using UnityEngine;
	using UnityEngine.UI;

	public class GuiRequiredUpdateScreen : GuiScreen<GuiRequiredUpdateScreen>
	{
		const string		IOSAppId							= "YOUR_IOS_APP_ID";
		const string		IOS_APP								= "https://itunes.apple.com/app/id";
		const string		ANDROID_APP							= "https://play.google.com/store/apps/details?id=";
		bool				isInited;

		void Init()
		{
			if (isInited)
				return;

			isInited = true;

			var storeButton = GetComponentInChildren<Button>(true);
			storeButton.onClick.AddListener(OnClick);
		}

		protected override void OnShow()
		{
			base.OnShow();
			Init();
		}

		void OnClick()
		{
			Application.OpenURL(ANDROID_APP + Application.identifier);
		}
	}
}
