using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BAT.Host;
using Xunit;

namespace BAT.Tests
{
    /// <summary>
    /// The first battle of mission_2, started from the menu, played by taps on the battle screen and the battlefield.
    /// </summary>
    public class BattleTests
    {
        static CombatManager Combat => CombatManager.Instance;

        readonly List<TotalAttackResult> results = new List<TotalAttackResult>();

        /// <summary>Up to the player's first turn; every finished action's result is kept.</summary>
        void StartBattle()
        {
            GameHost.StartToMenu();
            GameHost.Tap("mission_2");
            GameHost.Tap("PlayButton");
            GameHost.AssertScene("missionScene");
            Assert.True(Engine.RunUntil(() => PlayerTurn(Hero), 30f));
            Combat.AttackFinished += results.Add;
        }

        static BattleCharacter Hero => Character("hero_guitarist");

        static BattleCharacter Character(string id) => Combat.CombatCharacters.First(x => x.DataId == id);

        static bool PlayerTurn(BattleCharacter character)
            => Combat.State == TypeOfActionState.Thinking && Combat.CurrentCharacter == character;

        static void TapCell(BattleCharacter character) => GameHost.Tap(character.Field.name + "/" + character.Cell.name);

        static bool Dodged(CharacterAttackResult result)
            => result.Affection == TypeOfAffection.dodge || result.Affection == TypeOfAffection.miss;

        [Fact]
        public void AttackHitsTheTappedEnemy()
        {
            StartBattle();
            // The thug is not the weakest enemy, which the attack takes without a tap.
            BattleCharacter thug = Character("enemy_thug");
            int health = thug.CurrentHealth;

            TapCell(thug);
            GameHost.Tap("AttackButton");

            Assert.True(Engine.RunUntil(() => results.Count > 0, 10f));
            Assert.Equal(new[] { thug }, results[0].mainTargets);
            Assert.True(thug.CurrentHealth < health || Dodged(results[0].GetCharactResult(thug)));
        }

        [Fact]
        public void SpecialSpellRechargesAndAllySpellWaitsForAnAllyTap()
        {
            StartBattle();
            GameHost.Tap("SpellButton");
            Assert.True(Engine.RunUntil(() => results.Count > 0, 10f));
            Assert.Equal(Hero.SpecialSpell, results[0].magicItem);
            Assert.False(Hero.IsCanUseSpell());

            // The singer's heal targets an ally: Cancel shows until an ally is tapped.
            BattleCharacter ted = Character("ted");
            Assert.True(Engine.RunUntil(() => PlayerTurn(ted), 20f));
            GameHost.Tap("SpellButton");
            Assert.NotNull(Commands.Find("CancelButton"));
            TapCell(Hero);
            Assert.True(Engine.RunUntil(() => results.Count > 1, 10f));
            Assert.Equal(new[] { Hero }, results[1].mainTargets);
        }

        [Fact]
        public void ConsumableIsSpentAndTheSameCharacterActsAgain()
        {
            StartBattle();
            GameHost.Tap("ConsumableButton");
            GameHost.Tap("GuiConsumableSlot(Clone)");
            TapCell(Hero);

            Assert.True(Engine.RunUntil(() => results.Count > 0, 10f));
            Assert.Equal(2, PlayerManager.Instance.ConsInventory.slots.First(x => x.itemId == "potion_heal").amount);
            Assert.True(Engine.RunUntil(() => PlayerTurn(Hero), 10f));
        }

        [Fact]
        public void AutoBattleWinsTheBattleWithoutTaps()
        {
            StartBattle();
            EncounterPart battle = Mission.Instance.CurrentModule;
            GameHost.Tap("AutoBattleToggle");

            Assert.True(Engine.RunUntil(() => battle.State == TypeOfPartState.finished, 60f));
        }

        [Fact]
        public void EnemyAttacksAPlayerAsItsTemplateAllowsOnTheFirstTurn()
        {
            StartBattle();
            // Burn the thug and heal an ally, so the shaman lives to take the first enemy turn.
            TapCell(Character("enemy_thug"));
            GameHost.Tap("SpellButton");
            Assert.True(Engine.RunUntil(() => PlayerTurn(Character("ted")), 20f));
            GameHost.Tap("SpellButton");
            TapCell(Hero);

            Assert.True(Engine.RunUntil(() => results.Count == 3, 30f));
            // The shaman's support branch needs turn 1: on turn 0 its template leaves the basic attack.
            Assert.Equal(Character("enemy_shaman").AttackSpell, results[2].magicItem);
            Assert.All(results[2].mainTargets, x => Assert.Equal(Combat.PlayerField, x.Field));
        }
    }
}
