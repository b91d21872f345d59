using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    /// <summary>
    /// One row of the missions list: title, energy cost, type icon, stars when completed and a
    /// lock while quest items are missing. Turning the toggle on reports the row through Click.
    /// </summary>
    public class GuiMissionToggle : AutocachedBehaviour<Toggle>
    {
        public TextMeshProUGUI Title;
        public TextMeshProUGUI EnergyCost;
        public Image TypeIcon;
        public GameObject CompletedMark;
        public GameObject LockedMark;
        public List<GameObject> Stars = new List<GameObject>();

        public Action<GuiMissionToggle> Click;

        private bool _isLocked;

        public sMission Mission { get; private set; }

        private void Awake()
        {
            Cached.onValueChanged.AddListener(OnValueChanged);
        }

        /// <summary>
        /// The quest sprite is shown only for quest missions. The toggle is turned off here, so a
        /// row picked before can be picked again.
        /// </summary>
        public void SetData(sMission mission, Sprite questSprite, bool isLocked)
        {
            Mission = mission;
            _isLocked = isLocked;
            Cached.isOn = false;
            Cached.interactable = !isLocked;

            Title.text = LocalizationManager.Instance.GetTranslation(mission.missionId);
            EnergyCost.text = mission.energyCost.ToString();
            TypeIcon.sprite = questSprite;
            TypeIcon.enabled = mission.missionType == TypeOfMission.quest.ToString();
            LockedMark.SetActive(isLocked);

            var completed = PlayerManager.Instance.GetCompletedInfo(mission.missionId);
            CompletedMark.SetActive(completed != null);
            for (int i = 0; i < Stars.Count; i++)
            {
                Stars[i].SetActive(completed != null && i < completed.result);
            }
        }

        private void OnValueChanged(bool isOn)
        {
            if (isOn && !_isLocked && Click != null)
            {
                Click(this);
            }
        }
    }
}
