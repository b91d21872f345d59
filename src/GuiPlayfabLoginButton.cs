/*
 * Starts a backend login with the account type set in LoginType each time the cached Button is
 * clicked.
 */
namespace BAT
{
	using BAT.Backend;
	using UnityEngine;
	using UnityEngine.UI;

#pragma warning disable 0649

	public class GuiPlayfabLoginButton : AutocachedBehaviour<Button>
	{
		public TypeOfAccount		LoginType;

		void Awake()
		{
			Cached.onClick.AddListener(OnClick);
		}

		void OnClick()
		{
			BackendManager.Instance.Login(LoginType);
		}
	}
}
