/*
 * A hard-tutorial overlay panel. Show activates the panel, stores the finish callback, wires the
 * optional FinishButton, and passes CopyElements to InvokeAction with CopyDelay. CopyElements
 * instantiates each ElementsToCopy entry under CopyParent. Clicking a button inside a copy, or
 * turning one of its toggles on, also ends the screen. Finish passes FinishDelay to InvokeAction;
 * the scheduled action hides the panel unless IsDontHide is set, then runs the stored callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BAT.Tutorial
{
    public class TutorialScreen : MonoBehaviour
    {
        public Transform CopyParent;
        /// <summary>
        /// Passed as the delay argument to InvokeAction when CopyElements is scheduled from Show.
        /// </summary>
        public float CopyDelay = -1;

        public string StepId;
        public bool IsDontHide;

        public TutorialScreen NextScreen;

        public float FinishDelay;

        public List<GameObject> ElementsToCopy = new List<GameObject>();

        public Button FinishButton;

        /// <summary>
        /// Overwritten on each Show; Finish calls whichever callback was stored last.
        /// </summary>
        protected Action<TutorialScreen> onFinish;
        protected List<GameObject> copies = new List<GameObject>();

        /// <summary>
        /// Reflects this object's own active flag, not whether it is active in the hierarchy.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return gameObject.activeSelf;
            }
        }

        [ContextMenu("On Finish button")]
        protected virtual void OnFinishButton()
        {
            Finish();
        }

        public void Show(Action<TutorialScreen> finishCallback)
        {
            gameObject.SetActive(true);

            onFinish = finishCallback;
            if (FinishButton != null)
            {
                FinishButton.onClick.AddListener(OnFinishButton);
            }

            this.InvokeAction(CopyElements, CopyDelay);

            OnShow();
        }

        protected virtual void OnShow()
        {
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Finish()
        {
            this.InvokeAction(() =>
            {
                if (!IsDontHide)
                {
                    Hide();
                }

                if (onFinish != null)
                {
                    onFinish(this);
                }
            }, FinishDelay);
        }

        protected void CopyElements()
        {
            // Copies go under this screen's own transform when no CopyParent is set.
            Transform parent = CopyParent == null ? transform : CopyParent;

            foreach (GameObject el in ElementsToCopy)
            {
                var copy = Instantiate(el, parent, false);
                // After parenting without keeping world position, the world position is copied
                // back so the copy overlays the original element.
                copy.transform.position = el.transform.position;

                Button[] buttons = copy.GetComponentsInChildren<Button>();
                foreach (Button b in buttons)
                {
                    b.onClick.AddListener(OnFinishButton);
                }

                Toggle[] toggles = copy.GetComponentsInChildren<Toggle>();
                foreach (Toggle t in toggles)
                {
                    // Only a switch to on ends the screen; turning a toggle off does nothing.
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
    }
}
