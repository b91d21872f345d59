using UnityEngine;

namespace BAT
{
    /// <summary>
    /// A numbered spot of the attack close-up. It takes a character off its cell for the
    /// animation and brings it back along the return curves.
    /// </summary>
    public class CharacterPlacer : MonoBehaviour
    {
        public int Order;
        public string sortingLayerName = "Default";
        public int DrawOrder;

        private Transform _homeParent;
        private Vector3 _homeLocalPosition;
        private Vector3 _homeLocalScale;
        private string _homeLayer;
        private int _homeOrder;
        private Vector3 _returnFrom;
        private Vector3 _returnFromScale;
        private bool _isPlaced;

        public BattleCharacter TargetCharacter { get; private set; }
        public bool IsEmpty => TargetCharacter == null;
        public bool IsAffected { get; set; }
        public WhiteColorSetter WhiteSetter => TargetCharacter != null ? TargetCharacter.WhiteSetter : null;

        public void SetTarget(BattleCharacter character)
        {
            TargetCharacter = character;
        }

        /// <summary>
        /// Moves the character onto this spot with the spot's sorting.
        /// </summary>
        public void SetToAnimation(float scale, Vector3 offset)
        {
            var tr = TargetCharacter.Transf;
            _homeParent = tr.parent;
            _homeLocalPosition = tr.localPosition;
            _homeLocalScale = tr.localScale;
            var renderer = TargetCharacter.Renderer;
            if (renderer != null)
            {
                _homeLayer = renderer.sortingLayerName;
                _homeOrder = renderer.sortingOrder;
                renderer.sortingLayerName = sortingLayerName;
                renderer.sortingOrder = DrawOrder;
            }
            _isPlaced = true;

            tr.SetParent(transform, false);
            tr.localPosition = offset;
            tr.localScale = _homeLocalScale * scale;
        }

        /// <summary>
        /// Puts the character back under its cell where it stands now; the return starts here.
        /// </summary>
        public void SetPosition()
        {
            if (!_isPlaced)
                return;
            var tr = TargetCharacter.Transf;
            _returnFrom = tr.position;
            tr.SetParent(_homeParent, true);
            _returnFromScale = tr.localScale;
        }

        /// <summary>
        /// One step of the return to the cell: x, y and scale are the curves' factors, 0 at the
        /// close-up and 1 at home.
        /// </summary>
        public void UpdateMove(float x, float y, float scale)
        {
            if (IsEmpty || !_isPlaced)
                return;
            var home = HomePosition();
            var tr = TargetCharacter.Transf;
            tr.position = new Vector3(_returnFrom.x + (home.x - _returnFrom.x) * x,
                _returnFrom.y + (home.y - _returnFrom.y) * y, home.z);
            tr.localScale = _returnFromScale + (_homeLocalScale - _returnFromScale) * scale;
        }

        /// <summary>
        /// Restores the character's place, scale and sorting and frees the spot.
        /// </summary>
        public void MoveFinish()
        {
            if (!IsEmpty && _isPlaced)
            {
                var tr = TargetCharacter.Transf;
                tr.SetParent(_homeParent, false);
                tr.localPosition = _homeLocalPosition;
                tr.localScale = _homeLocalScale;
                var renderer = TargetCharacter.Renderer;
                if (renderer != null)
                {
                    renderer.sortingLayerName = _homeLayer;
                    renderer.sortingOrder = _homeOrder;
                }
            }
            _isPlaced = false;
            _homeParent = null;
            IsAffected = false;
            TargetCharacter = null;
        }

        private Vector3 HomePosition()
        {
            return _homeParent != null ? _homeParent.position + _homeLocalPosition : _homeLocalPosition;
        }
    }
}
