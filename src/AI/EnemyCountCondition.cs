/*
 * Counts the living characters on the field opposite the caster, read through the CombatManager
 * singleton, and compares that count with Value via Statement; the target list is ignored.
 */
using System.Collections.Generic;

namespace BAT.AI
{
    public class EnemyCountCondition : AiIntBaseCondition
    {
        protected override bool IsSutable(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            var manager = Singleton<CombatManager>.Instance;
            return self.Field == manager.PlayerField ? 
                CheckIntStatement(Statement, manager.EnemyField.AliveCharacters.Count, Value) :
                CheckIntStatement(Statement, manager.PlayerField.AliveCharacters.Count, Value);
        }
    }
}
