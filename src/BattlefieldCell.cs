/*
 * Models one cell of a side. Init gives it a number, a grid position and a sorting order. Select
 * shows or hides its highlight in a colour for each selection kind, and Contains hit-tests a world
 * point against its box collider.
 */
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// A cell of a battlefield's 2×2 grid: holds one character and shows the selection highlight.
    /// Cells 0 and 1 form the front column, 2 and 3 the back one.
    /// </summary>
    public class BattlefieldCell : FieldElement
    {
        public SpriteRenderer Highlight;
        public Color CurrentColor = new Color(1f, 1f, 1f, 0.8f);
        public Color AllyColor = new Color(0.2f, 0.9f, 0.2f, 0.8f);
        public Color EnemyColor = new Color(0.9f, 0.2f, 0.2f, 0.6f);
        public Color EnemySelectionColor = new Color(1f, 0.1f, 0.1f, 1f);
        /// <summary>
        /// Base sorting order of the character on this cell; the back column draws behind.
        /// </summary>
        public int BaseDrawOrder = 10;

        private BoxCollider2D _collider;

        public int Number { get; private set; }
        public Point Position { get; private set; }
        public int DrawOrder { get; private set; }
        public TypeOfCellSelection Selection { get; private set; }
        public BattleCharacter BCharacter { get; set; }

        public void Init(Battlefield field, int number)
        {
            Field = field;
            Number = number;
            // A number from 0 to 3 maps to X = number / 2 and Y = number % 2: 0 is (0,0), 1 is
            // (0,1), 2 is (1,0) and 3 is (1,1).
            Position = new Point(number / 2, number % 2);
            // With the default base of 10, cells 0 and 1 get 20 and 22, while cells 2 and 3 get 10
            // and 12. So column X 0 draws over column 1, and within a column a higher Y draws over
            // a lower one.
            DrawOrder = BaseDrawOrder + (1 - Position.X) * 10 + Position.Y * 2;
            Select(TypeOfCellSelection.None);
        }

        public void Select(TypeOfCellSelection selection)
        {
            Selection = selection;
            if (Highlight == null)
                return;

            // The selection is stored even when there is no highlight sprite. None only hides the
            // sprite and keeps its last colour.
            Highlight.enabled = selection != TypeOfCellSelection.None;
            switch (selection)
            {
                case TypeOfCellSelection.Current:
                    Highlight.color = CurrentColor;
                    break;
                case TypeOfCellSelection.Ally:
                    Highlight.color = AllyColor;
                    break;
                case TypeOfCellSelection.Enemy:
                    Highlight.color = EnemyColor;
                    break;
                case TypeOfCellSelection.EnemySelection:
                    Highlight.color = EnemySelectionColor;
                    break;
            }
        }

        public bool Contains(Vector3 worldPos)
        {
            // The collider is looked up once and cached, and a cell without one never contains a
            // point.
            if (_collider == null)
                _collider = GetComponent<BoxCollider2D>();
            if (_collider == null)
                return false;

            // The box is built from the collider's offset and size scaled by lossyScale, with
            // rotation ignored; Abs keeps the half sizes positive under a negative scale. For
            // example, a 2 by 1 box at scale 1.5 reaches 1.5 each way across and 0.75 up and down,
            // edges included.
            var scale = Transf.lossyScale;
            var center = Transf.position + new Vector3(_collider.offset.x * scale.x, _collider.offset.y * scale.y, 0f);
            var halfX = Mathf.Abs(_collider.size.x * scale.x) / 2f;
            var halfY = Mathf.Abs(_collider.size.y * scale.y) / 2f;
            return Mathf.Abs(worldPos.x - center.x) <= halfX && Mathf.Abs(worldPos.y - center.y) <= halfY;
        }
    }
}
