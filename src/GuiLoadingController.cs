/*
 * Mirrors GameManager's loading progress on screen every frame, as a two-digit percent and an
 * image fill. It hides the no-connection label once GameManager reports that it has initialized,
 * and unsubscribes at that point.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BAT 
{
    public class GuiLoadingController : MonoBehaviour
    {
        public TextMeshProUGUI LoadingText, NoConnection;
        public Image LoadingImage;

        void Start()
        {
            GameManager.Instance.InitedEH += OnGameInited;
        }

        private void OnGameInited()
        {
            GameManager.Instance.InitedEH -= OnGameInited;
            NoConnection.gameObject.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {

            UpdateLoadingText();
        }

        private void UpdateLoadingText()
        {
            var progress = GameManager.Instance.LoadingProgress;
            // Progress is treated as a whole percent: the d2 format pads 7 to 07%, and the fill
            // divides by 100 to get 0.07.
            LoadingText.text = string.Format("{0:d2}%", progress);
            LoadingImage.fillAmount = progress/100f;
        }
    }
}
