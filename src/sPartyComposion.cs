using System;
using System.Collections.Generic;
using System.Linq;

namespace BAT
{
    /// <summary>
    /// The party layout of a mission over the cells 0..3; a cell not listed is free.
    /// </summary>
    [Serializable]
    public class sPartyComposion : ISData
    {
        public const string LOCKED = "locked";
        public const string FREE = "free";
        public const string PLAYER = "player";
        public const string FIXED = "fixed";

        public List<sPartyCell> cells = new List<sPartyCell>();

        public bool IsLocked(int position)
        {
            return Is(position, LOCKED);
        }

        public bool IsFree(int position)
        {
            var cell = GetCell(position);
            return cell == null || string.IsNullOrEmpty(cell.cellType) || Is(position, FREE);
        }

        public bool IsPlayer(int position)
        {
            return Is(position, PLAYER);
        }

        public bool IsFixed(int position)
        {
            return Is(position, FIXED);
        }

        /// <summary>
        /// The cell, whose characterId is the preset character; an empty cell when not listed.
        /// </summary>
        public sPartyCell GetCharacterId(int position)
        {
            return GetCell(position) ?? new sPartyCell() { position = position, cellType = FREE };
        }

        private sPartyCell GetCell(int position)
        {
            return cells == null ? null : cells.FirstOrDefault(x => x.position == position);
        }

        private bool Is(int position, string cellType)
        {
            var cell = GetCell(position);
            return cell != null && string.Equals(cell.cellType, cellType, StringComparison.OrdinalIgnoreCase);
        }
    }
}
