/*
 * Fades a full-screen image in over ShowHideTime, holds it for VisibleTime, then fades it out,
 * calling the shown callback between the fade-in and the hold and the hidden callback at the end.
 * Calling Activate again stops the running sequence and restarts it from transparent with the new
 * callbacks.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiBlackScreen : AutocachedBehaviour<Image>
    {
        public float ShowHideTime = 0.5f;
        public float VisibleTime = 0.2f;

        private System.Action shown;
        private System.Action hidden;

        public void Activate(System.Action shownCallback, System.Action hiddenCallback)
        {
            shown = shownCallback;
            hidden = hiddenCallback;
            gameObject.SetActive(true);
            Cached.color = Cached.color.SetA(0);
            StopAllCoroutines();
            StartCoroutine(Animate());
        }

        private IEnumerator Animate()
        {
            yield return Cached.SmoothlyShow(ShowHideTime);
            if (shown != null) shown();
            yield return new WaitForSeconds(VisibleTime);
            yield return Cached.SmoothlyHide(ShowHideTime);
            if (hidden != null) hidden();

        }
    }
}
