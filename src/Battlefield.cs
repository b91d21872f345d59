/*
 * Keeps one side of the battle. Init collects the child cells, inactive ones included, numbers
 * them in child order and empties the side. PlaceCommand or PlaceCharacter then seat characters on
 * cells by number. The BattleCommand list of placed characters is what the alive and dead lists
 * read by AISpell and AttackData are filtered from.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// One side of the battle: its four cells (the child BattlefieldCells, numbered in child
    /// order) and the characters placed on them.
    /// </summary>
    public class Battlefield : MonoBehaviour
    {
        private readonly List<BattlefieldCell> _cells = new List<BattlefieldCell>();
        private readonly List<BattleCharacter> _battleCommand = new List<BattleCharacter>();

        public IEnumerable<BattlefieldCell> Cells => _cells;
        public List<BattleCharacter> BattleCommand => _battleCommand;

        /// <summary>
        /// New lists on every read, so callers may filter them in place.
        /// </summary>
        public List<BattleCharacter> AliveCharacters => _battleCommand.Where(x => x.IsAlive).ToList();
        /// <summary>
        /// Both lists are filtered from BattleCommand by IsAlive on every read, so a character that
        /// dies moves from one list to the other with no bookkeeping here.
        /// </summary>
        public List<BattleCharacter> DeadCharacters => _battleCommand.Where(x => !x.IsAlive).ToList();

        public void Init()
        {
            _cells.Clear();
            _cells.AddRange(GetComponentsInChildren<BattlefieldCell>(true));
            for (var i = 0; i < _cells.Count; i++)
            {
                _cells[i].Init(this, i);
            }
            // Clearing after numbering drops any occupants and highlights the cells still hold.
            ClearField();
        }

        public void PlaceCommand(List<CharacterPosition> positions)
        {
            foreach (var position in positions)
            {
                PlaceCharacter(position);
            }
        }

        public void PlaceCharacter(CharacterPosition position)
        {
            var character = position.BCharacter;
            var cell = _cells.FirstOrDefault(x => x.Number == position.CellNumber);
            // A null character, or a cell number with no matching cell, only logs a warning and
            // nothing is placed.
            if (character == null || cell == null)
            {
                Debug.LogWarningFormat("{0}: no cell {1} for a character", name, position.CellNumber);
                return;
            }

            // A different occupant is dropped from BattleCommand, but its own Field and Cell stay
            // as they were.
            if (cell.BCharacter != null && cell.BCharacter != character)
            {
                _battleCommand.Remove(cell.BCharacter);
            }

            character.Field = this;
            character.Cell = cell;
            cell.BCharacter = character;
            // Parenting with worldPositionStays false and a zero local position puts the character
            // on the cell's origin. The cell's DrawOrder then layers it against characters on the
            // other cells.
            character.Transf.SetParent(cell.Transf, false);
            character.Transf.localPosition = Vector3.zero;
            var renderer = character.Renderer;
            if (renderer != null)
            {
                renderer.sortingOrder = cell.DrawOrder;
            }

            // This check keeps BattleCommand free of duplicates when a character already on this
            // side is placed again.
            if (!_battleCommand.Contains(character))
            {
                _battleCommand.Add(character);
            }
        }

        public void ClearField()
        {
            _battleCommand.Clear();
            foreach (var cell in _cells)
            {
                cell.BCharacter = null;
                cell.Select(TypeOfCellSelection.None);
            }
        }

        /// <summary>
        /// The cell whose collider box holds the world point, or null.
        /// </summary>
        public BattlefieldCell GetCell(Vector3 worldPos)
        {
            // Cells are tested in number order, and the first whose box holds the point wins.
            return _cells.FirstOrDefault(x => x.Contains(worldPos));
        }
    }
}
