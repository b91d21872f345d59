using UnityEngine;
using UnityEngine.SceneManagement;

namespace BAT.Host
{
    /// <summary>
    /// The recipes of the scenes and of the Resources prefabs: the objects, their children and the
    /// component types on each, as the scenes and prefabs hold them.
    /// </summary>
    public static class Scenes
    {
        public const string First = "splashScene";

        public static void Register()
        {
            SceneManager.RegisterScene("splashScene",
                new Recipe("Splash", typeof(SplashScreenSceneLoader), typeof(Animator))
                {
                    Setup = go => go.GetComponent<Animator>().Play("splash")
                });
            Prefabs.Register();
            LoadingScene.Register();
            MenuScene.Register();
            MissionScene.Register();
            IntroScene.Register();
        }
    }
}
