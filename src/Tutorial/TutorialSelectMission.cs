using UnityEngine;

namespace BAT.Tutorial 
{
    public class TutorialSelectMission : TutorialScreen
    {
        public GuiMissionToggle MissionToggle;
        sMission mission;

        void Awake()
        {
            // Assigned, not added, so it replaces any earlier click handler.
            MissionToggle.Click = OnMissionClick;
        }

        protected override void OnShow()
        {
            base.OnShow();
            Singleton<GuiMissionsScreen>.Instance.MissionsScrollRect.gameObject.SetActive(false);
            var tutorialStep = Singleton<TutorialManager>.Instance.CurrentStep.StepData;
            // Stored here for the click handler, so the screen must be shown before the toggle is
            // clicked.
            mission = Singleton<MissionManager>.Instance.GetMissionById(tutorialStep.connectedDataId);
            MissionToggle.SetData(mission, Singleton<GuiMissionsScreen>.Instance.QuestSpite, false);
        }

        void OnMissionClick(GuiMissionToggle toggle)
        {
            Singleton<MissionManager>.Instance.SelectedMission = mission;
            Singleton<GuiMenuManager>.Instance.CurrentScreen = Singleton<GuiSelectCommandScreen>.Instance;
            AnalyticsWrapper.TutorialEvent("select_mission", true);
            Finish();
        }
    }
}
