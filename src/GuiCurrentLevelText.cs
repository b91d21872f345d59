/*
 * Writes the player's current level into its text each time the object is enabled.
 */
using UnityEngine.UI;

namespace BAT
{
    public class GuiCurrentLevelText : AutocachedBehaviour<Text>
    {
        private void OnEnable()
        {
            Cached.text = Singleton<PlayerManager>.Instance.CurrentLevel.ToString();
        }
    }
}
