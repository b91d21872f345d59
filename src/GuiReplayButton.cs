/*
 * Reloads the mission scene when the attached Button is clicked.
 */
namespace BAT
{
	using UnityEngine;
	using UnityEngine.UI;

	public class GuiReplayButton : AutocachedBehaviour<Button>
	{
		void Awake()
		{
			GetComponent<Button>().onClick.AddListener(OnClick);
		}

		void OnClick()
		{
			GameManager.Instance.LoadScene("missionScene");
		}
	}
}
