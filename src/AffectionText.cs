/*
 * Shows a colored floating text pinned just below a battle character's head and redraws it in
 * screen space from the main camera. Init stores the world anchor, text, color and an optional
 * callback, then turns the object on and caches the camera. SetEffectTextPosition lifts the
 * anchor, projects it to the screen and applies scale and alpha. Init must run first because the
 * camera is only cached there, and Hide turns the object off and runs the stored callback.
 */
using UnityEngine;
using System;

namespace BAT
{
    public class AffectionText : AutocachedBehaviour<Transform, TMPro.TextMeshProUGUI>
    {
        private Vector3 startPosition;

        private Action hideCallback;

        private Camera cam;

        public bool IsInited
        {
            get
            {
                return gameObject.activeSelf;
            }
        }

        public void Init(BattleCharacter target, string text, Color color, Action callback = null)
        {
            hideCallback = callback;
            startPosition = target.Head.position;
            // The anchor drops by 0.35 times the character's world y scale, so a scale of 2 puts
            // the text 0.7 units below the head.
            startPosition.y -= 0.35f * target.Transf.lossyScale.y;
            Cached2.text = text;
            Cached2.color = color;
            gameObject.SetActive(true);
            cam = Camera.main;
        }

        public void SetEffectTextPosition(float shift, float alpha, float scale)
        {
            Vector3 pos = startPosition + new Vector3(0, shift, 0);
            pos = cam.WorldToScreenPoint(pos);
            Cached1.position = pos;
            Cached1.localScale = new Vector3(scale, scale, 1);
            Cached2.color = Cached2.color.SetA(alpha);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            // The callback is let go before it runs, so it runs once, when its own text is hidden.
            Action callback = hideCallback;
            hideCallback = null;
            if (callback != null)
                callback();
        }
    }
}
