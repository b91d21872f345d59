/*
 * Loads the scene named loadingScene in place of the current one when OnAnimationFinished is
 * called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BAT
{
	public class SplashScreenSceneLoader : MonoBehaviour
	{
        public void OnAnimationFinished()
        {
            SceneManager.LoadScene("loadingScene");
        }
    }
}
