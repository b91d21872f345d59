/*
 * Shows one character-selection entry: SetData keeps the given data, puts its sprite on the icon
 * and shows the character's class after translating it through the localization manager.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace BAT
{
	public class GuCharSelectionListItem : MonoBehaviour
	{
		public GuiCharacterSelectionList.CharSelectionData CharacterData;
		public Image Icon;
		public TextMeshProUGUI ClassText;

		public void SetData(GuiCharacterSelectionList.CharSelectionData data)
		{
			CharacterData = data;
			Icon.sprite = data.icon;
			ClassText.text = Singleton<LocalizationManager>.Instance.GetTranslation(data.character.charClass);
		}
	}
}
