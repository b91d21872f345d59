using System.Linq;

namespace BAT
{
    /// <summary>
    /// Teleports the player's party in or out (TeleportType is set by the mission).
    /// </summary>
    public class PlayerMovePart : TeleportPart
    {
        public override void StartPart()
        {
            var command = Parent.PlayerField.BattleCommand;
            InitCharactersData(command);
            base.StartPart();
            // The teleport ends when each living character's animation ends; with nobody alive
            // there is nothing to wait for.
            if (!command.Any(x => x.IsAlive))
                State = TypeOfPartState.finished;
        }
    }
}
