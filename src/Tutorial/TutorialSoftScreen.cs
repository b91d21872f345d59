/*
 * A soft-tutorial hint panel that can be chained through NextScreen. Show only activates it. The
 * panel is finished through TargetButton, wired once in Awake, or through copied elements. After
 * FinishDelay it hides unless IsDontHide is set, then shows NextScreen; at the end of the chain it
 * reports FinishSoftStep for its StepId. CopyElements is public and is not called by Show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BAT.Tutorial
{
    public class TutorialSoftScreen : MonoBehaviour
    {
        public TypeOfSoftTutStep StepId;
        /// <summary>
        /// Position within a chain; TutorialMissionManager looks up Index 0 to start UseConsumable.
        /// </summary>
        public int Index;

        public bool IsDontHide;

        public TutorialSoftScreen NextScreen;

        public float FinishDelay;

        public List<GameObject> ElementsToCopy = new List<GameObject>();

        public Button TargetButton;

        protected List<GameObject> copies = new List<GameObject>();

        /// <summary>
        /// Wired once here rather than on each Show.
        /// </summary>
        private void Awake()
        {
            if (TargetButton != null)
            {
                TargetButton.onClick.AddListener(OnFinishButton);
            }
        }

        public bool IsActive
        {
            get
            {
                return gameObject.activeSelf;
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);

            OnShow();
        }

        public void CopyElements()
        {
            foreach (GameObject el in ElementsToCopy)
            {
                // Copies are parented under TargetButton, so this needs TargetButton to be
                // assigned.
                var copy = Instantiate(el, TargetButton.transform, false);
                copy.transform.position = el.transform.position;

                Button[] buttons = copy.GetComponentsInChildren<Button>();
                foreach (Button b in buttons)
                {
                    b.onClick.AddListener(OnFinishButton);
                }

                Toggle[] toggles = copy.GetComponentsInChildren<Toggle>();
                foreach (Toggle t in toggles)
                {
                    // Only a switch to on finishes the hint.
                    t.onValueChanged.AddListener((isOn) =>
                    {
                        if (isOn)
                        {
                            OnFinishButton();
                        }
                    });
                }

                copies.Add(copy);
            }
        }

        protected virtual void OnShow()
        {
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        protected virtual void OnFinishButton()
        {
            Finish();
        }

        public void Finish()
        {
            this.InvokeAction(() =>
            {
                if (!IsDontHide)
                {
                    Hide();
                }

                // The last screen in the chain reports the step as finished; earlier screens pass
                // control to the next one instead.
                if (NextScreen == null)
                {
                    Singleton<TutorialManager>.Instance.FinishSoftStep(StepId);
                }
                else
                {
                    NextScreen.Show();
                }
            }, FinishDelay);
        }
    }
}
