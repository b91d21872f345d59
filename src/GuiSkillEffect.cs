/*
 * Declares serializable data that pairs a target type with a sprite, and a component holding title
 * and value labels.
 */
using UnityEngine;
using TMPro;
using System;

namespace BAT
{
    [Serializable]
    public class TargetIcon
    {
        public TypeOfTarget Target;
        public Sprite Sprite;
    }

    public class GuiSkillEffect : MonoBehaviour
    {
        public TextMeshProUGUI Title;
        public TextMeshProUGUI Value;
    }
}
