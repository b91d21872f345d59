/*
 * A game action for attacks that passes its callback and duration to the GameAction base.
 * BCharacter reads the combat manager's current character on every access, so it follows turn
 * changes.
 */
using System;
using System.Collections.Generic;

namespace BAT
{
    public class AttackAction : GameAction
    {
        private bool isInited = false;
        private CharacterPlacer[] placers;
        private List<BattleCharacter> targets = new List<BattleCharacter>();
        private AttackAnimationController animationController;

        public BattleCharacter BCharacter
        {
            get
            {
                return Singleton<CombatManager>.Instance.CurrentCharacter;
            }
        }

        public AttackAction(Action callback, float duration) : base(callback, duration)
        {

        }
    }
}
