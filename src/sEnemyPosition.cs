/*
 * A module cell's enemy id; an empty id means the cell is empty.
 */
using System;

namespace BAT
{
    [Serializable]
    public class sEnemyPosition : ISData
    {
        public string enemyId;
    }
}
