/*
 * Tutorial hint over a health bar that has modifier marks. Clicking that bar's modifiers button
 * finishes the step.
 */
using UnityEngine.Events;

namespace BAT.Tutorial {
    public class TutorialBuffHint : TutorialScreen
    {
        GuiBattleHealthBar _selectedBar;

        protected override void OnShow()
        {
            _selectedBar = Singleton<GuiBattleIndicators>.Instance.GetWithMarks();

            //NO buffes - hardcoded
            if (_selectedBar == null)
            {
                // Without a marked bar the step is finished at once and base.OnShow is never
                // called. It calls base.OnFinishButton directly because the override would
                // dereference the null _selectedBar.
                AnalyticsWrapper.TutorialEvent("character_buff_mark", true);
                base.OnFinishButton();
                return;
            }

            base.OnShow();
            _selectedBar.ShowActiveModifiersButton.onShortClick.AddListener(OnFinishButton);
        }

        protected override void OnFinishButton()
        {
            _selectedBar.ShowActiveModifiersButton.onShortClick.RemoveListener(OnFinishButton);
            AnalyticsWrapper.TutorialEvent("character_buff_mark", true);
            base.OnFinishButton();
        }
    }
}
