/*
 * Sets the attached text to the translation of Key each time the object is enabled. It uses a
 * TextMeshPro component if one exists and otherwise a legacy Text, both looked up once in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BAT
{
    public class GuiLocalizedText : MonoBehaviour {

        public string Key;
        private TMP_Text tmpText = null;
        private Text unityText = null;

        void Awake()
        {
            tmpText = GetComponent<TMP_Text>();
            if (tmpText == null)
                unityText = GetComponent<Text>();
        }

        /// <summary>
        /// Running on every enable refreshes the text each time the object is shown again.
        /// </summary>
        void OnEnable()
        {
            if (tmpText != null)
                tmpText.text = LocalizationManager.Instance.GetTranslation(Key);
            else if (unityText != null)
                unityText.text = LocalizationManager.Instance.GetTranslation(Key);
        }
    }
}
