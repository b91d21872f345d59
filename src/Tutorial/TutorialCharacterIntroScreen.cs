/*
 * Tutorial screen that lifts one mission character into the screen's own parent and onto the
 * Tutorial sorting layer while shown. On finishing it puts back the character's original parent
 * and sorting layer.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BAT.Tutorial {
    public class TutorialCharacterIntroScreen : TutorialScreen
    {
        public Transform ScreenCharacterParent;
        public string CharacterId;

        Transform _characterParent;
        BattleCharacter _character;
        string _characterSorting;

        protected override void OnShow()
        {
            base.OnShow();

            // Expects CharacterId to match the DataId of a member of the player command. The
            // original parent and layer are stored so OnFinishButton can restore them, and
            // SetParent keeps the world position.
            _character = Singleton<Mission>.Instance.PlayerCommand.FirstOrDefault(x => x.DataId == CharacterId);
            _characterParent = _character.Transf.parent;
            ScreenCharacterParent.gameObject.SetActive(true);
            _character.Transf.SetParent(ScreenCharacterParent, true);
            _characterSorting = _character.Renderer.sortingLayerName;
            _character.Renderer.sortingLayerName = "Tutorial";
        }
        
        protected override void OnFinishButton()
        {
            _character.Transf.SetParent(_characterParent, true);
            _character.Renderer.sortingLayerName = _characterSorting;
            ScreenCharacterParent.gameObject.SetActive(false);
            base.OnFinishButton();
        }
    }
}
