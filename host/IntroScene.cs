using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static BAT.Host.Prefabs;

namespace BAT.Host
{
    /// <summary>
    /// The intro scene of the tutorial's intro phase: the cinematic, which ends (or skips) into the tutorial
    /// dialog, and the dialog screen.
    /// </summary>
    public static class IntroScene
    {
        /// <summary>The scene name the tutorial config's intro phase gives as sceneName.</summary>
        public const string Name = "introScene";

        public static void Register()
        {
            SceneManager.RegisterScene(Name,
                new Recipe("Main Camera", typeof(Camera)),
                new Recipe("Canvas", typeof(Canvas), typeof(CanvasScaler)).Add(
                    new Recipe("Intro", typeof(IntroController), typeof(StartStateAnimator))
                    {
                        Setup = go => StartStateAnimator.Set(go, "IntroCinematic", true)
                    }.Add(new Recipe("Root"), new Recipe("SkipButton", typeof(Button))),
                    Screen(typeof(GuiDialogPart), false, new Recipe("DialogSkip", typeof(Button)))),
                new Recipe("SoundResources", typeof(SoundResources)));
        }
    }
}
