/*
 * Plays mission_1 through the real mission scene. PlayUntil acts as the player: on each round it
 * taps any dialog skip, narration skip or fight button on screen, keeps auto-battle on, then runs
 * half a second of engine time, for up to 300 rounds. It then fails with Commands.Show() as the
 * message if the condition never held. Tests either subscribe to GameManager, CombatManager and
 * Mission events to record what happened, or change the selected mission's data before PlayButton
 * to force a loss. Rewards and results are checked both in memory and after a restart on the same
 * data folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BAT.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BAT.Tests
{
    /// <summary>
    /// Missions from the team screen to the win or lose screen: mission_1 has every module kind and two battles.
    /// </summary>
    public class MissionTests
    {
        /// <summary>A new player starts mission_1 with the team the screen offers; returns the data folder.</summary>
        static string StartMission()
        {
            var dataPath = GameHost.StartToMenu();
            GameHost.Tap("CloseButton");
            GameHost.Tap("mission_1");
            GameHost.Tap("PlayButton");
            GameHost.AssertScene("missionScene");
            return dataPath;
        }

        /// <summary>
        /// Taps on as a player does (dialog and narration skips, the rest zone's fight, auto-battle) until done.
        /// </summary>
        static void PlayUntil(Func<bool> done)
        {
            // Capped at 300 rounds, so a stuck mission fails the test instead of hanging it.
            for (int i = 0; i < 300 && !done(); i++)
            {
                foreach (var name in new[] { "DialogSkip", "NarrationSkip", "FightButton" })
                {
                    // Find returns null for a button that is not on screen, so only the buttons
                    // present are tapped.
                    if (Commands.Find(name) != null)
                    {
                        GameHost.Tap(name);
                    }
                }
                var auto = Commands.Find("AutoBattleToggle");
                // Tapped only while off, since a tap on an active toggle would switch auto-battle
                // off again.
                if (auto != null && !auto.GetComponent<Toggle>().isOn)
                {
                    GameHost.Tap("AutoBattleToggle");
                }
                Engine.Run(0.5f);
            }
            // Commands.Show() supplies the failure message, describing the screen where play
            // stopped.
            Assert.True(done(), Commands.Show());
        }

        /// <summary>
        /// Sums the card amounts over all equipment, so a gain on any item counts.
        /// </summary>
        static int Cards(PlayerManager player) => player.EquipmentInventory.Equipments.Sum(e => e.Slot.amount);

        [Fact]
        public void TeamIsChosenAndTheMissionStartsForItsEnergy()
        {
            GameHost.StartToMenu();
            GameHost.Tap("CloseButton");
            GameHost.Tap("mission_1");
            var player = PlayerManager.Instance;
            int energy = player.TotalLifeEnergy;

            GameHost.Tap("SelectCommandRoot/Slot0/Root/Button");
            GameHost.Tap("SelectCommandRoot/Slot1/Root/Button");
            // These taps put a hero at Command position 1, whom the asserts then find in the
            // mission team next to the main character.
            GameHost.Tap("charPrefab(Clone)/Root/Button");
            GameHost.Tap("PlayButton");

            GameHost.AssertScene("missionScene");
            // mission_1 costs 5 energy.
            Assert.Equal(energy - 5, player.TotalLifeEnergy);
            Assert.NotNull(player.GetPlayedInfo("mission_1"));
            var team = Mission.Instance.PlayerCommand.Select(c => c.DataId).ToList();
            Assert.Contains(player.MainCharacter.dataId, team);
            Assert.Contains(player.Command.Single(c => c.position == 1).charId, team);
            Assert.DoesNotContain("bill", team);
            // The borrowed hero's stored use counter is raised.
            Assert.Equal(1, player.UsedCharacters.Single(u => u.charId == player.Command.Single(c => c.position == 1).charId).amount);
        }

        [Fact]
        public void MissionRunsThroughItsModulesInOrder()
        {
            GameHost.StartToMenu();
            GameHost.Tap("CloseButton");
            var modules = new List<string>();
            TotalAttackResult last = null;
            // The handlers are attached on SceneLoadedEH because CombatManager and Mission belong
            // to the mission scene and exist only after it loads.
            GameManager.Instance.SceneLoadedEH += scene => CombatManager.Instance.AttackFinished += r => last = r;
            // last is read when a battle starts, so an attack must have finished beforehand; if
            // none had, last would be null and the handler would throw.
            GameManager.Instance.SceneLoadedEH += scene => CombatManager.Instance.BattleStarted += () => modules.Add("Opening" + last.charResults.Count);
            GameManager.Instance.SceneLoadedEH += scene => Mission.Instance.ModuleChanged += (m, part) =>
            {
                modules.Add(part.GetType().Name);
                if (part is TransformationPart transformation)
                {
                    // Transformation and teleport parts also log their state changes, which appear
                    // as In and Out in the expected list.
                    transformation.TransformationStateChanged += (t, state) => modules.Add(state.ToString());
                }
                if (part is TeleportPart teleport)
                {
                    teleport.TeleportStateChanged += (t, state) => modules.Add(state.ToString());
                }
            };
            GameHost.Tap("mission_1");
            GameHost.Tap("PlayButton");

            // A teleport's late start after the part has finished is logged as an exception.
            var console = Console.Out;
            var log = new System.IO.StringWriter();
            // Console output is captured during play, where exceptions logged by the game would
            // appear.
            Console.SetOut(log);
            try
            {
                PlayUntil(() => GuiWinScreen.Instance != null && GuiWinScreen.Instance.IsActive);
            }
            finally
            {
                // Restored in finally, so a failing PlayUntil does not leave later output going
                // into the writer.
                Console.SetOut(console);
            }
            Assert.DoesNotContain("Exception", log.ToString());

            // Each battle opens with no action of its own yet; each teleport goes in or out.
            Assert.Equal(new[] { "TeleportPartSpecial", "DialogPart", "EnemyMovePart", "In", "BattlePart", "Opening0", "NarrationPart", "PlayerMovePart", "Out",
                "RestZonePart", "ChangeLocationModule", "PlayerMovePart", "In", "EnemyMovePart", "In", "TransformationPart", "Out", "In", "BattlePart",
                "Opening0", "DialogPart", "PlayerMovePart", "Out" }, modules);
            Assert.Equal(TypeOfPartState.finished, Mission.Instance.State);
            // A zone with no prefab is only warned about.
            Mission.Instance.ActivateZone("no_zone");
        }

        [Fact]
        public void WinCreditsTheRewardsAndSavesTheMission()
        {
            var dataPath = StartMission();
            var player = PlayerManager.Instance;
            int exp = player.Experience, cards = Cards(player);
            sTotalReward reward = null;
            // reward keeps the rewards of a win only; a loss sets it to null.
            GameManager.Instance.MissionFinished += (isWin, r) => reward = isWin ? r : null;
            // An earlier win with one star, which the better result replaces.
            player.AddCompletedMission("mission_1", 1, "quest");

            PlayUntil(() => GuiWinScreen.Instance.IsActive);

            // Sums the quantities of one reward type; for example, two soft entries of 150 and 80
            // give 230.
            int Sum(string type) => reward.items.Where(x => x.rewardType == type).Sum(x => x.quantity);
            Assert.True(Sum("soft") > 200 && Sum("exp") > 300 && Sum("equipment") > 0, "kills, the mission's own and the booster");
            Assert.Equal(exp + Sum("exp"), player.Experience);
            // The player's level must match what the level table gives for the new experience.
            Assert.Equal(PlayerLevelsManager.Instance.GetCurrentLevel(player.Experience), player.CurrentLevel);
            Assert.Equal(cards + Sum("equipment"), Cards(player));
            // More than one star beats the earlier one-star win, so the new result should replace
            // it.
            int stars = Mission.Instance.CalculateResult();
            Assert.True(stars > 1);
            GameHost.Tap("DoneButton");
            // The experience gained reaches a new level, so Done opens the level-up screen.
            Assert.True(GuiNewLevelScreen.Instance.IsActive);

            GameHost.Restart(dataPath);
            GameHost.Tap("CloseButton");
            GameHost.AssertScene("menuScene");
            // After a restart, the saved result is the new star count, not the earlier 1.
            Assert.Equal(stars, PlayerManager.Instance.GetCompletedInfo("mission_1").result);
        }

        /// <summary>Starts mission_1 with enemies far above the party (a mission with its own strength) until the party is wiped.</summary>
        static void WipeParty()
        {
            GameHost.StartToMenu();
            GameHost.Tap("CloseButton");
            GameHost.Tap("mission_1");
            var data = MissionManager.Instance.SelectedMission;
            data.missionType = "dungeon";
            // Set before PlayButton so the mission is built from the changed data; HP and DMG both
            // get 10000.
            data.HP = data.DMG = 10000;
            GameHost.Tap("PlayButton");
            PlayUntil(() => GuiReviveScreen.Instance.IsActive);
        }

        [Fact]
        public void WipedPartyRevivesForHardCurrencyThenGivesUp()
        {
            WipeParty();
            var player = PlayerManager.Instance;
            int hard = player.GetCurrencyBalance("hard");

            // Commands.Tap is called directly, so its result is not asserted null and no settle
            // time runs before the checks.
            Commands.Tap("ReviveButton");

            // A revive costs 30 hard and brings every team member back to life.
            Assert.Equal(hard - 30, player.GetCurrencyBalance("hard"));
            Assert.All(Mission.Instance.PlayerCommand, c => Assert.True(c.IsAlive));
            Assert.True(GuiBattleControlsScreen.Instance.IsActive);
            PlayUntil(() => GuiReviveScreen.Instance.IsActive);
            // Cancelling a second wipe gives up: the lose screen shows and the mission state is
            // lost.
            GameHost.Tap("GuiReviveScreen/Root/CancelButton");
            Assert.True(GuiLoseScreen.Instance.IsActive);
            Assert.Equal(TypeOfPartState.lost, Mission.Instance.State);
            GameHost.Tap("ExitButton");
            GameHost.AssertScene("menuScene");
        }

        [Fact]
        public void ReviveWithTooLittleHardCurrencyOpensTheNoMoneyPopup()
        {
            WipeParty();
            var player = PlayerManager.Instance;
            // Leaves 5 hard, below the 30 a revive costs.
            player.SubtractCurrencyAmount("hard", player.GetCurrencyBalance("hard") - 5, "", "");

            GameHost.Tap("ReviveButton");

            Assert.True(GuiNoMoneyPopup.Instance.transform.GetChild(0).gameObject.activeSelf);
            Assert.True(GuiReviveScreen.Instance.IsActive);
            Assert.Equal(5, player.GetCurrencyBalance("hard"));
            // The revive screen stays open, and both the balance and the dead team are unchanged.
            Assert.All(Mission.Instance.PlayerCommand, c => Assert.False(c.IsAlive));
        }

        [Fact]
        public void PauseResumesAndTheMainMenuButtonLosesTheMission()
        {
            StartMission();
            // Waits for the battle controls, where the menu button is.
            PlayUntil(() => GuiBattleControlsScreen.Instance.IsActive);

            GameHost.Tap("GuiBattleControlsScreen/Root/MenuButton");
            Assert.True(GuiPauseScreen.Instance.IsActive);
            // Pausing sets timeScale to 0, and closing the pause screen sets it back to 1.
            Assert.Equal(0f, Time.timeScale);
            GameHost.Tap("GuiPauseScreen/Root/CloseButton");
            Assert.Equal(1f, Time.timeScale);
            GameHost.Tap("GuiBattleControlsScreen/Root/MenuButton");
            // Leaving to the main menu counts as a loss; Replay then reloads the mission scene
            // with the mission in progress again.
            GameHost.Tap("MainMenuButton");
            Assert.True(GuiLoseScreen.Instance.IsActive);
            GameHost.Tap("ReplayButton");
            GameHost.AssertScene("missionScene");
            Assert.Equal(TypeOfPartState.inProgress, Mission.Instance.State);
        }
    }
}
