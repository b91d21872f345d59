/*
 * Fills one reward entry of a briefing, choosing between a card look and a plain icon depending on
 * the reward type.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiBriefingRewardItem : MonoBehaviour
    {
        public Image RewardIcon;
        public TextMeshProUGUI RewardAmount;

        public Image CardIcon;
        public Image CardBorder;


        public enum GuiTypeOfReward
        {
            equip,
            booster,
            other
        }
		
		/// <summary>
		/// Equipment shows the sprite in CardIcon with its border and hides RewardIcon; boosters
		/// and other rewards show it in RewardIcon at native size and hide the card parts. An
		/// amount of 3 reads "x3" for a booster and "+3" otherwise, and a value outside the enum
		/// throws ArgumentOutOfRangeException.
		/// </summary>
		public void SetData(Sprite sprite, int amount, GuiTypeOfReward rewardType)
		{
			switch (rewardType)
			{
			case GuiTypeOfReward.equip:
				RewardIcon.gameObject.SetActive(false);
				RewardAmount.text = "+" + amount;
                CardIcon.gameObject.SetActive(true);
			    CardIcon.sprite = sprite;
				CardBorder.gameObject.SetActive(true);
				break;
			case GuiTypeOfReward.booster:
				RewardIcon.gameObject.SetActive(true);
				RewardIcon.sprite = sprite;
				RewardIcon.SetNativeSize();

				RewardAmount.text = "x" + amount;

				CardIcon.gameObject.SetActive(false);
				CardBorder.gameObject.SetActive(false);
				break;
			case GuiTypeOfReward.other:
				RewardIcon.gameObject.SetActive(true);
				RewardIcon.sprite = sprite;
				RewardIcon.SetNativeSize();

				RewardAmount.text = "+" + amount;

				CardIcon.gameObject.SetActive(false);
				CardBorder.gameObject.SetActive(false);
				break;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}
    }
	
}
