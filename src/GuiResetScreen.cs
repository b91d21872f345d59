/*
 * Pause overlay on a Canvas. Show enables the canvas and pauses time. Each button clears the pause
 * before acting: Back hides the canvas, Reset asks the content loader to reset player data, and
 * Main Menu loads the menu scene. Unassigned buttons are skipped when listeners are wired.
 */
namespace BAT
{
	using UnityEngine;
	using UnityEngine.UI;

	public class GuiResetScreen : Singleton<GuiResetScreen>
	{
		public	 Button			ResetButton;
		public	 Button			MainMenuButton;
		public	 Button			BackButton;

		protected override void Awake()
		{
			base.Awake();
			if (ResetButton != null)
			{
				ResetButton.onClick.AddListener(OnResetClick);
			}

			if (MainMenuButton != null)
			{
				MainMenuButton.onClick.AddListener(OnMainMenuClick);
			}

			if (BackButton != null)
			{
				BackButton.onClick.AddListener(OnBack);
			}
		}

		void OnBack()
		{
			TimeManager.Instance.ResetPause();
			var canvas = GetComponent<Canvas>();
			canvas.enabled = false;
		}

		void OnResetClick()
		{
			TimeManager.Instance.ResetPause();
			ContentLoader.Instance.ResetPlayerData();
		}

		void OnMainMenuClick()
		{
			TimeManager.Instance.ResetPause();
			GameManager.Instance.LoadScene("menuScene");
		}

		public void Show()
		{
			var canvas = GetComponent<Canvas>();
			canvas.enabled = true;
			TimeManager.Instance.SetPause();
		}
	}
}
