/*
 * Passes when the number of entries in the caster's own field DeadCharacters list meets Statement
 * against Value; the target list is ignored.
 */
using System.Collections.Generic;

namespace BAT.AI
{
    public class AllyCountCondition : AiIntBaseCondition
    {
        protected override bool IsSutable(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            return CheckIntStatement(Statement, self.Field.DeadCharacters.Count, Value);
        }
    }
}
