/*
 * Loads a RawImage texture from whatever URL is assigned to Url, restarts the load on each change,
 * and clears the texture when disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiRawImageUrl : AutocachedBehaviour<RawImage>
    {
        private string url;
        private Coroutine loading;

        public string Url
        {
            get => url;
            set
            {
                // Assigning the current value returns early, so no reload starts.
                if (url == value)
                    return;
                        
                url = value;
                OnUrlChanged();
            }
        }


        private void OnUrlChanged()
        {
            // Stops the previous load so that an older URL cannot finish after a newer one.
            if (loading != null)
                StopCoroutine(loading);
            loading = StartCoroutine(Cached.LoadFromUrl(url));
        }

        public void OnDisable()
        {
            Cached.texture = null;
        }
    }
}
