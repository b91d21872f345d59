/*
 * When the cached Button is clicked, a mission starts through GameManager; the listener is added
 * in Awake.
 */
namespace BAT
{
    public class GuiStartMissionButton : AutocachedBehaviour<UnityEngine.UI.Button>
    {

        private void Awake ()
        {
            Cached.onClick.AddListener (OnClick);
        }

        private void OnClick ()
        {
            Singleton<GameManager>.Instance.StartMission ();
        }
    }
}
