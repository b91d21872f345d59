using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    /// <summary>
    /// The menu's start screen: lists the missions and opens the briefing of the one picked.
    /// </summary>
    public class GuiMissionsScreen : GuiScreen<GuiMissionsScreen>
    {
        public ScrollRect MissionsScrollRect;
        public Sprite QuestSpite;

        private GuiMissionToggle _prefabToggle;
        private readonly List<GuiMissionToggle> _toggles = new List<GuiMissionToggle>();

        /// <summary>
        /// The row template is the first GuiMissionToggle under the scroll rect, inactive ones
        /// included, so it can stay disabled; rows are cloned beside it.
        /// </summary>
        private GuiMissionToggle prefabToggle
        {
            get
            {
                if (_prefabToggle == null)
                {
                    _prefabToggle = MissionsScrollRect.GetComponentInChildren<GuiMissionToggle>(true);
                }
                return _prefabToggle;
            }
        }

        /// <summary>
        /// Tutorial missions are left out; they are started by the tutorial itself.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();

            var tutorialType = TypeOfMission.tutorial.ToString();
            var missions = MissionManager.Instance.GetAllMissions().Where(x => x.missionType != tutorialType).ToList();
            for (int i = 0; i < missions.Count; i++)
            {
                var toggle = _toggles.GetItem(prefabToggle, i);
                toggle.name = missions[i].missionId;
                toggle.Click = OnMissionClick;
                toggle.SetData(missions[i], QuestSpite, IsLocked(missions[i]));
            }

            for (int i = missions.Count; i < _toggles.Count; i++)
            {
                _toggles[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The tutorial hides the list while its own mission toggle is up; leaving the screen
        /// brings the list back for the next time it is shown.
        /// </summary>
        protected override void OnHide()
        {
            MissionsScrollRect.gameObject.SetActive(true);
        }

        /// <summary>
        /// A mission stays locked until the player holds every quest item it requires.
        /// </summary>
        private bool IsLocked(sMission mission)
        {
            return mission.prerequisites != null && mission.prerequisites.Any(x => x.prereqType == "questItem"
                && !PlayerManager.Instance.HasQuestItem(x.prereqValue, x.prereqAmount));
        }

        private void OnMissionClick(GuiMissionToggle toggle)
        {
            MissionManager.Instance.SelectedMission = toggle.Mission;
            GuiMenuManager.Instance.CurrentScreen = GuiSelectCommandScreen.Instance;
        }
    }
}
