/*
 * Teleport part that brings in only the main character: it picks from the battle command the
 * character with a matching DataId, passes it as a one-item list, then runs the base part.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace BAT.Tutorial 
{
    public class TutorialPlayerIn : TeleportPart
    {
        public override void StartPart()
        {
            var player = Parent.PlayerField.BattleCommand.
                FirstOrDefault(x => x.DataId == Singleton<PlayerManager>.Instance.MainCharacter.dataId);
            var characters = new List<BattleCharacter>();
            characters.Add(player);
            InitCharactersData(characters);
            Debug.Log("Tutorial PlayerIn");
            base.StartPart();
        }
    }
}
