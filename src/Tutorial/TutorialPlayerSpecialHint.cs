/*
 * Tutorial hint mirroring the battle spell button: it copies that button's sprite and forwards a
 * long press to the real controls before finishing.
 */
using UnityEngine;
using BAT;

namespace BAT.Tutorial 
{
    class TutorialPlayerSpecialHint : TutorialScreen
    {
        public GuiLongPressButton SpellButton;

        protected override void OnShow()
        {
            base.OnShow();
            SpellButton.onLongClick.AddListener(OnFinishButton);
            SetSprite();
            this.InvokeAction(SetSprite, -1f);
        }

        void SetSprite()
        {
            // Reads the sprite from the battle controls each time, so the copy follows what that
            // button currently shows.
            SpellButton.image.sprite = Singleton<GuiBattleControlsScreen>.Instance.SpellButton.image.sprite;
        }

        protected override void OnFinishButton()
        {
            Singleton<GuiBattleControlsScreen>.Instance.OnSpellButtonLongClick();
            AnalyticsWrapper.TutorialEvent("palyer_special_attack_button_hint", true);
            base.OnFinishButton();
        }
    }
}
