/*
 * Shows the player's name and the main character's icon, refreshed from PlayerManager each time
 * the object is enabled, with the icon loaded through the character's view id.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BAT
{
	public class GuiCharacterView : MonoBehaviour
	{
        public Image Icon;
		public TextMeshProUGUI ClassName;


        private void OnEnable()
        {
            sCharacter character = Singleton<PlayerManager>.Instance.MainCharacter;

			ClassName.text = Singleton<PlayerManager>.Instance.PlayerName;

            string viewId = Singleton<CharacterViewManager>.Instance.GetViewId(character.dataId);
            Icon.sprite = Singleton<ContentLoader>.Instance.Load<Sprite>(viewId);
        }
    }
}
