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

        /// <summary>The battle's state each time a fighter is chosen.</summary>
        readonly List<TypeOfActionState> chosen = new List<TypeOfActionState>();

        /// <summary>Up to the player's first turn; every finished action's result is kept.</summary>
        void StartBattle()
        {
            GameHost.StartToMenu();
            GameHost.Tap("mission_2");
            GameHost.Tap("PlayButton");
            GameHost.AssertScene("missionScene");
            Assert.True(Engine.RunUntil(() => PlayerTurn(Hero), 30f), Battle());
            Combat.AttackFinished += results.Add;
            Combat.CurrentChanged += c => chosen.Add(Combat.State);
        }

        static BattleCharacter Hero => Character("hero_guitarist");

        static BattleCharacter Character(string id) => Combat.CombatCharacters.First(x => x.DataId == id);

        static bool PlayerTurn(BattleCharacter character)
            => Combat.State == TypeOfActionState.Thinking && Combat.CurrentCharacter == character;

        static void TapCell(BattleCharacter character) => GameHost.Tap(character.Field.name + "/" + character.Cell.name);

        /// <summary>Where the battle stands, for failure messages.</summary>
        string Battle() => Combat.State + " " + Combat.CurrentCharacter?.DataId + ": " + string.Join(", ", Combat.CombatCharacters.Select(x => x.DataId + " " + x.CurrentHealth))
            + "; " + string.Join(", ", results.Select(r => r.magicItem.dataId + " " + string.Join(" ", r.charResults.Select(c => c.Character.DataId + " " + c.Affection + " " + c.DeltaHealth))));

        [Fact]
        public void AttackHitsTheTappedEnemy()
        {
            StartBattle();
            // The thug is not the weakest enemy, which the attack takes without a tap.
            BattleCharacter thug = Character("enemy_thug");
            int health = thug.CurrentHealth;
            // Held, the button shows its hint and does not attack.
            Assert.Null(Commands.Hold("AttackButton"));
            Assert.NotNull(Commands.Find("HintPopup"));
            // Its 100 canvas units are 240 pixels on the 1920-pixel screen that the 800-unit canvas fills,
            // so it is moved on screen from the button at x 0 by half of that.
            Assert.Equal(120f, ((RectTransform)Commands.Find("HintPopup").transform.GetChild(0)).position.x, 3);

            TapCell(thug);
            GameHost.Tap("AttackButton");

            Assert.True(Engine.RunUntil(() => results.Count > 0, 10f), Battle());
            Assert.Equal(new[] { thug }, results[0].mainTargets);
            Assert.True(thug.CurrentHealth < health);
        }

        [Fact]
        public void SpecialSpellRechargesAndAllySpellWaitsForAnAllyTap()
        {
            StartBattle();
            GameHost.Tap("SpellButton");
            Assert.True(Engine.RunUntil(() => results.Count > 0, 10f), Battle());
            Assert.Equal(Hero.SpecialSpell, results[0].magicItem);
            Assert.False(Hero.IsCanUseSpell());

            // The singer's heal targets an ally: Cancel shows until an ally is tapped.
            BattleCharacter ted = Character("ted");
            Assert.True(Engine.RunUntil(() => PlayerTurn(ted), 20f), Battle());
            GameHost.Tap("SpellButton");
            Assert.NotNull(Commands.Find("CancelButton"));
            TapCell(Hero);
            Assert.True(Engine.RunUntil(() => results.Count > 1, 10f), Battle());
            Assert.Equal(new[] { Hero }, results[1].mainTargets);
        }

        [Fact]
        public void ConsumableIsSpentAndTheSameCharacterActsAgain()
        {
            StartBattle();
            GameHost.Tap("ConsumableButton");
            // Held, the slot shows the consumable's info and is not used.
            Assert.Null(Commands.Hold("GuiConsumableSlot(Clone)"));
            Assert.Equal("Health Potion", GuiMissionConsumablesScreen.Instance.ConsumableInfo.Title.text);
            GameHost.Tap("GuiConsumableSlot(Clone)");
            TapCell(Hero);

            Assert.True(Engine.RunUntil(() => results.Count > 0, 10f), Battle());
            Assert.Equal(2, PlayerManager.Instance.ConsInventory.slots.First(x => x.itemId == "potion_heal").amount);
            Assert.True(Engine.RunUntil(() => PlayerTurn(Hero), 10f), Battle());
            // The turn order goes on where it was: the singer is next after the hero.
            GameHost.Tap("AttackButton");
            Assert.True(Engine.RunUntil(() => PlayerTurn(Character("ted")), 20f), Battle());
            Assert.Equal(2, results.Count);
        }

        [Fact]
        public void AutoBattleWinsTheBattleWithoutTaps()
        {
            StartBattle();
            EncounterPart battle = Mission.Instance.CurrentModule;
            GameHost.Tap("AutoBattleToggle");

            Assert.True(Engine.RunUntil(() => battle.State == TypeOfPartState.finished, 60f), Battle());
        }

        [Fact]
        public void EnemyAttacksAPlayerAsItsTemplateAllowsOnTheFirstTurn()
        {
            StartBattle();
            // Burn the thug and heal an ally, so the shaman lives to take the first enemy turn.
            TapCell(Character("enemy_thug"));
            GameHost.Tap("SpellButton");
            Assert.True(Engine.RunUntil(() => PlayerTurn(Character("ted")), 20f), Battle());
            GameHost.Tap("SpellButton");
            TapCell(Hero);

            Assert.True(Engine.RunUntil(() => results.Count == 3, 30f), Battle());
            // The shaman's support branch needs turn 1: on turn 0 its template leaves the basic attack.
            Assert.Equal(Character("enemy_shaman").AttackSpell, results[2].magicItem);
            Assert.All(results[2].mainTargets, x => Assert.Equal(Combat.PlayerField, x.Field));

            // A weakened fighter's damage, as the templates' conditions read it, leaves his strike as it was.
            Hero.State |= TypeOfStatusEffect.weakness;
            float modifier = Hero.AttackSpell.SpellDamages[0].damageModifier;
            Hero.AttackSpell.GetDamage(Hero);
            Assert.Equal(modifier, Hero.AttackSpell.SpellDamages[0].damageModifier);
        }

        [Fact]
        public void BurnTicksWhenItsTargetsTurnStartsAndShieldTaunts()
        {
            StartBattle();
            BattleCharacter shaman = Character("enemy_shaman");
            BattleCharacter thug = Character("enemy_thug");
            BattleCharacter ted = Character("ted");
            BattleCharacter bill = Character("bill");
            TapCell(shaman);
            GameHost.Tap("SpellButton");
            Assert.True(Engine.RunUntil(() => PlayerTurn(ted), 20f), Battle());
            Assert.Contains(shaman.activeModifiers.spellDamages, x => x.durationTurns > 0);
            GameHost.Tap("SpellButton");
            TapCell(Hero);
            Assert.True(Engine.RunUntil(() => PlayerTurn(bill), 20f), Battle());
            TapCell(thug);
            GameHost.Tap("AttackButton");

            // Next round the burn ticks as the shaman's turn starts and takes its last health, so Bill acts next.
            Assert.True(Engine.RunUntil(() => PlayerTurn(Hero), 20f), Battle());
            TapCell(thug);
            GameHost.Tap("AttackButton");
            Assert.True(Engine.RunUntil(() => PlayerTurn(ted), 20f), Battle());
            shaman.CurrentHealth = 1;
            TapCell(thug);
            GameHost.Tap("AttackButton");
            Assert.True(Engine.RunUntil(() => PlayerTurn(bill), 20f), Battle());
            Assert.False(shaman.IsAlive, Battle());

            // The bassist's shield: defense for the party, taunt on himself.
            GameHost.Tap("SpellButton");
            TapCell(bill);
            Assert.True(Engine.RunUntil(() => bill.State.HasFlag(TypeOfStatusEffect.taunt), 20f), Battle());
            Assert.NotEmpty(Hero.activeModifiers.defenseBuffs);

            // Played on to the end, a fighter is chosen only as a turn starts: no turn starts while
            // another runs, so nobody acts twice.
            EncounterPart battle = Mission.Instance.CurrentModule;
            GameHost.Tap("AutoBattleToggle");
            Assert.True(Engine.RunUntil(() => battle.State == TypeOfPartState.finished, 120f), Battle());
            Assert.All(chosen, x => Assert.Equal(TypeOfActionState.TurnStart, x));
        }

        [Fact]
        public void DeadEnemyCannotBeChosen()
        {
            StartBattle();
            Assert.True(Engine.RunUntil(() =>
            {
                if (PlayerTurn(Combat.CurrentCharacter) && !Combat.IsEnemy && Combat.EnemyField.DeadCharacters.Count == 0)
                    Commands.Tap("AttackButton");
                return Combat.EnemyField.DeadCharacters.Count > 0 && PlayerTurn(Combat.CurrentCharacter) && !Combat.IsEnemy;
            }, 60f));
            BattleCharacter dead = Combat.EnemyField.DeadCharacters[0];
            int count = results.Count;

            TapCell(dead);
            GameHost.Tap("AttackButton");

            Assert.True(Engine.RunUntil(() => results.Count > count, 10f), Battle());
            Assert.False(results[count].mainTargets.Contains(dead), Battle());
        }
    }
}
