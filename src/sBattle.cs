using System;
using System.Collections.Generic;

namespace BAT
{
    /// <summary>
    /// A battle module: the enemy in each cell (list index = cell, empty id = empty cell).
    /// </summary>
    [Serializable]
    public class sBattle : ISData
    {
        public string moduleId;
        public List<sEnemyPosition> enemiesPositions = new List<sEnemyPosition>();
    }
}
