/*
 * Fills one quest-item row from an item id: the localized title and description, the amount held
 * against the required amount as "held/required" (for example "2/5"), and an icon loaded under the
 * QuestItems/ resource path.
 */
namespace BAT
{
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class GuiQuestItem : MonoBehaviour
	{
		[HideInInspector]
		public	 sMission		ConnectedMission;
	public	 Image			Icon;
	public	 TextMeshProUGUI	Title;
	public	 TextMeshProUGUI	Description;
	public	 TextMeshProUGUI	AmountText;

		public void SetData(sMission mission, string questItemId, int requiredAmount)
		{
			ConnectedMission = mission;
			Title.text = LocalizationManager.Instance.GetTranslation(questItemId);
			Description.text = LocalizationManager.Instance.GetDescriptionTranslation(questItemId);
			var amount = PlayerManager.Instance.GetQuestItemAmout(questItemId);
			AmountText.text = $"{amount}/{requiredAmount}";
			Icon.sprite = ResourcesManager.Instance.GetObject<Sprite>(questItemId, "QuestItems/");
		}
	}
}
