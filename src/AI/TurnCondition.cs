/*
 * Compares CombatManager's current Turn with an integer Value using Statement, ignoring the
 * targets, self and spell.
 */
using System.Collections.Generic;

namespace BAT.AI
{
    public class TurnCondition : AiValueBaseCondition<int>
    {
        protected override bool IsSutable(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            var turn = Singleton<CombatManager>.Instance.Turn;

            return CheckIntStatement(Statement, turn, Value);
        }
    }
}
