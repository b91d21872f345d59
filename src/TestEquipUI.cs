/*
 * Test panel that keeps an amount from an input field within 1 to 1000000, grants that amount of
 * every item in ItemsManager to the player, and unequips the character when asked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
	///<summary>
	///測試用的裝備UI控制器
	///</summary>
	public class TestEquipUI : MonoBehaviour
	{
		public InputField AmountIF;
		public Button AddButton;
		public Button PutOffButton;

		/// <summary>
		/// 裝備數量
		/// </summary>
		private int value = 1;

		void Awake()
		{
			AmountIF.text = value.ToString();
			AmountIF.onEndEdit.AddListener(OnTextChanged);
			AddButton.onClick.AddListener(OnAddButton);
			PutOffButton.onClick.AddListener(OnPutOffButton);
		}

		/// <summary>
		/// 關閉輸入框的時候，當該值不是數字的時候，會回到之前設定的數值。
		/// 當設置的數字超過範圍的時候，會限制在最大值最小值之間。
		/// </summary>
		private void OnTextChanged(string text)
		{
			int parseValue;
			// Non-numeric text puts back the last valid amount and leaves it unchanged.
			if (!int.TryParse(text, out parseValue))
			{
				AmountIF.text = value.ToString();
				return;
			}

			//取值在1~1000000之間
			value = Mathf.Clamp(parseValue, 1, 1000000);
			// The field is rewritten only when clamping or formatting changed the text; "0"
			// becomes "1" and "007" becomes "7".
			if (value.ToString() != text)
			{
				AmountIF.text = value.ToString();
			}
		}


		/// <summary>
		/// 脫掉裝備
		/// </summary>
		private void OnPutOffButton()
		{
			GuiCharacterScreen.Instance.PutOffAllEquip();
		}

		/// <summary>
		/// The amount is read from the field's last accepted edit.
		/// </summary>
		private void OnAddButton()
		{
			List<sEquipment> items = ItemsManager.Instance.GetAllItems();
			for (int i = 0; i < items.Count; i++)
			{
				sEquipment equip = items[i];

				//給予玩家裝備
				PlayerManager.Instance.AddEquipmentWithoutUpdate(equip.dataId, value);
			}
		}
	}
}
