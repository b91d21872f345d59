/*
 * Cheat control that adds the typed amount when its button is clicked. It grants experience when
 * currencyId is "exp" and otherwise adds that currency through the player manager.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiAddCurrency : AutocachedBehaviour<Button, InputField>
    {
        public string currencyId;
        public int Amount = 100;
        
        private void Awake()
        {
            // The button is optional; without it, the input field still updates Amount.
            if (Cached1 != null)
            {
                Cached1.onClick.AddListener(OnClick);
            }
            GameManager.Instance.StartSceneLoadingEH += OnSceneLoading;
            
            // The field starts by showing the inspector Amount. Non-numeric edits leave Amount at
            // its last parsed value.
            Cached2.text = Amount.ToString();
            Cached2.onValueChanged.AddListener(OnValueChanged);
        }

        private void OnSceneLoading(string sceneName)
        {
            GameManager.Instance.StartSceneLoadingEH -= OnSceneLoading;
        }

        private void OnValueChanged(string text)
        {
            if (int.TryParse(text, out var result))
            {
                Amount = result;
            }
        }

        private void OnClick()
        {
            if(currencyId == "exp")
            {
                PlayerManager.Instance.AddExperience(Amount);
            }
            else
            {
                // Currency grants pass "dev_cheat" for both trailing string arguments.
                PlayerManager.Instance.AddCurrencyAmount(currencyId, Amount, "dev_cheat", "dev_cheat");
            }
        }
    }
}
