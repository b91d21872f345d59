/*
 * A teleport part that brings the enemy side in: it only initialises when the mission has a
 * BattlePart after it, and on start it loads the enemy field's command before the base teleport
 * runs.
 */
namespace BAT
{
    public class EnemyMovePart : TeleportPart
    {
        public EnemyMovePart()
        {
        }

        public override void Init()
        {
            var battlePart = Parent.GetModuleAfter<BattlePart>(this);

            if (battlePart == null)
                return;

            base.Init();
        }

        public override void StartPart()
        {
            TeleportType = TypeOfTeleport.In;
            var battlefield = Parent.EnemyField;
            InitCharactersData(battlefield.BattleCommand);

            base.StartPart();
        }
    }
}
