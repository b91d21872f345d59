/*
 * Shows a message with a retry button that hides the screen and runs the callback passed to the
 * most recent Show call.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiNoConnectionScreen : GuiScreen<GuiNoConnectionScreen>
    {
        public TextMeshProUGUI Message;
        public Button TryButton;
        private Action onTryButton;

        protected void Start()
        {
            if (TryButton == null)
            {
                // When no button is assigned, the first Button among the children is used,
                // inactive ones included.
                TryButton = GetComponentInChildren<Button>(true);
            }
            TryButton.onClick.AddListener(OnTryButton);
        }

        public void Show(string message, Action tryCallback)
        {
            Show();
            Message.text = message;
            onTryButton = tryCallback;
        }

        private void OnTryButton()
        {
            // The screen hides before the callback runs. A retry that fails again can then call
            // Show with a new message without being hidden straight after.
            Hide();

            if (onTryButton != null)
            {
                onTryButton();
            }
        }
    }
}
