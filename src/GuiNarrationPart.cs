/*
 * A screen that plays a narration part one element at a time through animator states. On show it
 * subscribes to the part's events and plays the intro, and the shown callback then displays the
 * current element. If the element changes while one is displayed, the old element is hidden first
 * and the new one is shown from the element-hidden callback; with no element pending, that
 * callback plays the outro instead. A finished state unsubscribes, clears the part and hides the
 * screen, and the skip button asks the part for its next element.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BAT.Backend;

namespace BAT
{
    public class GuiNarrationPart : GuiScreen<GuiNarrationPart>
    {
        public TextMeshProUGUI NarrationText;
        public Image Backgroud;

        private NarrationPart narration;
        public NarrationPart Narration { get { return narration; } set { narration = value; } }

		private NarrationElement current;
		private Button skipButton;
        private Animator AnimatorComp;

        private const string ShowAnim = "ShowNarration";
        private const string HideAnim = "HideNarration";
        private const string ShowElementAnim = "ShowElement";
        private const string HideElementAnim = "HideElement";

        private GuiNarrationCallbacks narrationCallbacks;
        /// <summary>
        /// Set when a new element arrives while the old one is on screen, so the next hidden
        /// callback shows the new element instead of closing.
        /// </summary>
        private bool isNeedNext;

		protected override void Awake()
		{
			base.Awake();
            AnimatorComp = GetComponentInChildren<Animator>(true);
            skipButton = GetComponentInChildren<Button>(true);
            narrationCallbacks = GetComponentInChildren<GuiNarrationCallbacks>(true);

            // Hidden and shown notifications reach this screen through the child relay component.
            narrationCallbacks.ElementHiddenCallback = OnElementHidden;
            narrationCallbacks.ShownCallback = OnShown;

			skipButton.onClick.AddListener(Skip);
            AnimatorComp.fireEvents = true;
        }

		private void Skip()
		{
			if (narration != null) narration.ShowNext();
		}

        protected override void OnShow()
        {
            // The text and the pending flag are reset so that a reused screen starts blank.
            NarrationText.text = string.Empty;
            isNeedNext = false;

			// Narration has to be assigned before the screen is shown, because both subscriptions
			// go through it.
			narration.CurrentElementChanged += OnElementChanged;
			narration.StateChanged += OnStateChanged;

			AnimatorComp.enabled = true;
			AnimatorComp.Play(ShowAnim);
		}

        public void OnElementHidden()
        {
            if (isNeedNext)
            {
                isNeedNext = false;
                ShowElement();
            }
            else
			{
				AnimatorComp.Play(HideAnim);
			}
        }

        /// <summary>
        /// Turns the animator off before closing; OnShow turns it back on.
        /// </summary>
        public void OnHidden()
        {
            AnimatorComp.enabled = false;
            Hide();
        }

        private void ShowElement()
        {
            if (current == null) return;
            NarrationText.text = current.Message;
            // Only the background's visibility follows whether the element has a sprite; the
            // sprite itself is not assigned here.
            Backgroud.enabled = current.Sprite != null;
            AnimatorComp.Play(ShowElementAnim);
        }

        private void HideElement()
        {
            AnimatorComp.Play(HideElementAnim);
        }

        public void OnShown()
        {
            if (narration.CurrentElement != null)
            {
                current = narration.CurrentElement;
                ShowElement();
            }
        }

		private void OnStateChanged(EncounterPart sender, TypeOfPartState previousValue, TypeOfPartState newValue)
		{
			if (newValue == TypeOfPartState.finished)
			{
				narration.CurrentElementChanged -= OnElementChanged;
				narration.StateChanged -= OnStateChanged;
				// Clearing this makes Skip do nothing after the part has finished, and a next part
				// shows its first element at once.
				narration = null;
				current = null;
                Hide();
			}
		}

		private void OnElementChanged(NarrationPart sender, NarrationElement element)
		{
            if (current == null)
            {
                current = element;
                ShowElement();
            }
            else
            {
                // The new element is stored now but displayed only after the hide animation
                // reports back through OnElementHidden.
                isNeedNext = true;
                current = element;
                HideElement();
            }
		}

    }
}
