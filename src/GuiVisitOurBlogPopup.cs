/*
 * Popup whose button, wired in OnInit, opens GameConstsManager's support link through
 * Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiVisitOurBlogPopup : GuiPopupBase
    {
        public Button visitButton;

        protected override void OnInit()
        {
            visitButton.onClick.AddListener(OnClickVisitButton);
        }

        private void OnClickVisitButton()
        {
            Application.OpenURL(Singleton<GameConstsManager>.Instance.SupportLink);
        }
    }
}
