using System.Collections.Generic;

namespace BAT
{
    /// <summary>
    /// Who acts and on whom: the chosen living or dead targets of each side, and both sides'
    /// characters, read live since characters die while a spell resolves.
    /// </summary>
    public class AttackData
    {
        private readonly Battlefield _selfField;
        private readonly Battlefield _opponentField;

        public AttackData(BattleCharacter self, Battlefield selfField, Battlefield opponentField)
        {
            Self = self;
            _selfField = selfField;
            _opponentField = opponentField;
        }

        public BattleCharacter Self { get; private set; }
        public BattleCharacter Friend { get; set; }
        public BattleCharacter Enemy { get; set; }
        public BattleCharacter DeadFriend { get; set; }
        public BattleCharacter DeadEnemy { get; set; }

        public List<BattleCharacter> AliveFriends => _selfField.AliveCharacters;
        public List<BattleCharacter> AliveEnemies => _opponentField.AliveCharacters;
        public List<BattleCharacter> DeadFriends => _selfField.DeadCharacters;
        public List<BattleCharacter> DeadEnemies => _opponentField.DeadCharacters;
    }
}
