/*
 * Relays two notifications, element hidden and shown, from public methods to the assigned
 * delegates, skipping any delegate that is not set.
 */
using UnityEngine;
using System;

namespace BAT
{
    public class GuiNarrationCallbacks : MonoBehaviour
    {
        public Action ShownCallback;
        public Action ElementHiddenCallback;

        public void OnElementHidden()
        {
            if (ElementHiddenCallback != null) ElementHiddenCallback();
        }

        public void OnShown()
        {
            if (ShownCallback != null) ShownCallback();
        }

    }

}
