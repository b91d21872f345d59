using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class MissionBackAutoSetter : MonoBehaviour
    {
        void Awake()
        {
            // Background for the selected mission: it first tries the location_index sprite, then
            // falls back to location_0.
            var image = GetComponent<Image>();
            if (GameManager.Instance.IsInited && MissionManager.Instance.SelectedMission != null)
            {

                sMission sMis = MissionManager.Instance.SelectedMission;
                var missionId = sMis.location + "_" + sMis.locationIndex;

                Sprite resSprite = ContentLoader.Instance.Load<Sprite>(missionId, null);
                if (resSprite == null)
                {
                    resSprite = ContentLoader.Instance.Load<Sprite>(sMis.location + "_0", null);
                }
                image.sprite = resSprite;
            }
        }
    }
}
