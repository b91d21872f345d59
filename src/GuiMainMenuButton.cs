/*
 * Loads the menu scene when the attached Button is clicked. Before loading, it checks by mission
 * id whether every mission from MissionManager has an entry in the player's completed missions,
 * stopping at the first one without.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BAT 
{
    public class GuiMainMenuButton : MonoBehaviour
    {
        void Awake()
        {
            Button button = GetComponent<Button>();
            button.onClick.AddListener(OnClick);
        }

        void OnClick()
        {
            var missions = PlayerManager.Instance.CompletedMissions;
            var mainMissions = MissionManager.Instance.GetAllMissions();

            bool allMissionCompleted = true;

            for (int i = 0; i < mainMissions.Count; i++)
            {
                if (!missions.Exists(x => x.mId == mainMissions[i].missionId))
                {
                    allMissionCompleted = false;
                    break;
                }
            }

            GameManager.Instance.LoadScene("menuScene");
        }
    } 
}
