/*
 * On Awake, sets this object's Image sprite from the selected mission's "location_index" name,
 * falling back to "location_0". Nothing changes unless the game is inited and a mission is
 * selected.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class MissionBackAutoSetter : MonoBehaviour
    {
        void Awake()
        {
            var image = GetComponent<Image>();
            if (GameManager.Instance.IsInited && MissionManager.Instance.SelectedMission != null)
            {

                sMission mission = MissionManager.Instance.SelectedMission;
                var spriteName = mission.location + "_" + mission.locationIndex;

                Sprite resSprite = ContentLoader.Instance.Load<Sprite>(spriteName, null);
                if (resSprite == null)
                {
                    resSprite = ContentLoader.Instance.Load<Sprite>(mission.location + "_0", null);
                }
                image.sprite = resSprite;
            }
        }
    }
}
