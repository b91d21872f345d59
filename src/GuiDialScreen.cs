using UnityEngine.UI;

namespace BAT
{
    /// <summary>
    /// The phone screen. From the Call button it closes back to the previous screen; while a
    /// mission starts it stays up as the loading backdrop and GuiMenuManager hides Close.
    /// </summary>
    public class GuiDialScreen : GuiScreen<GuiDialScreen>
    {
        public Button CloseButton;

        protected override void Awake()
        {
            base.Awake();
            isControlsPanel = false;
            CloseButton.onClick.AddListener(OnCloseButton);
        }

        protected override void OnShow()
        {
            CloseButton.gameObject.SetActive(true);
        }

        private void OnCloseButton()
        {
            GuiMenuManager.Instance.CurrentScreen = GuiMenuManager.Instance.PreviousScreen;
        }
    }
}
