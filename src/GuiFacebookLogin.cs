/*
 * Login button that, once the player is logged in through FacebookManager, disables its Button and
 * loads the profile picture into its RawImage. Awake handles a session that already exists;
 * otherwise a click starts login, and OnLogin then requests the picture.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiFacebookLogin : AutocachedBehaviour<Button, RawImage>
    {
        private string url;
        private FacebookManager fb;

        private void Awake()
        {
            fb = Singleton<FacebookManager>.Instance;
            if (fb.IsLoggedIn)
            {
                // With no cached picture URL, the handler is subscribed before the request so the
                // reply reaches OnPictureUrl.
                if (string.IsNullOrEmpty(fb.PictureUrl))
                {
                    fb.ProfilePictureUrl += OnPictureUrl;
                    fb.RequestProfilePicture();
                }
                else
                {
                    OnPictureUrl(fb.PictureUrl);
                }
                // Disabling the Button component stops further clicks once logged in.
                Cached1.enabled = false;
            }
            Cached1.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            if (fb.IsLoggedIn)
                return;
            
            fb.LoggedIn += OnLogin;
            fb.LogIn();
        }

        private void OnLogin(FLoginResult result)
        {
            Cached1.enabled = false;
            // One-shot handler: it removes itself, and OnPictureUrl does the same for the picture
            // event.
            fb.LoggedIn -= OnLogin;
            fb.ProfilePictureUrl += OnPictureUrl;
            fb.RequestProfilePicture();
        }

        private void OnPictureUrl(string pictureUrl)
        {
            fb.ProfilePictureUrl -= OnPictureUrl;
            url = pictureUrl;
            LoadImage();
        }

        private void LoadImage()
        {
            StopCoroutine(Cached2.LoadFromUrl(url));
            StartCoroutine(Cached2.LoadFromUrl(url));
        }
    }
}
