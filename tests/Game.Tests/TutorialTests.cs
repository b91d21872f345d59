/*
 * Plays the tutorial as a new player: the intro dialog, the scripted first battle, character and
 * name choice, the menu phase and a soft hint. Tests restart on the same data path to check which
 * step was saved. TapWhileShown taps a dialog at most 10 times while it is still found. Tap waits
 * up to 30 seconds for a battle button to become interactable. FightToTheNextPhase loops at most
 * 100 times until the win screen appears. StartAfterPhase writes tutorial progress to the server
 * and restarts, so a test can begin in a later phase without playing the earlier ones.
 */
using System.Collections.Generic;
using BAT.Backend;
using BAT.Host;
using BAT.Tutorial;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BAT.Tests
{
    /// <summary>
    /// A new player with the tutorial on: the intro, the tutorial battles, character and name, the menu phase,
    /// soft hints, and a restart in the middle.
    /// </summary>
    public class TutorialTests
    {
        [Fact]
        public void IntroDialogRunsToTheEndAndFinishesItsStep()
        {
            GameHost.Start();
            GameHost.Tap("CloseButton");
            GameHost.AssertScene("introScene");
            // The step id is checked exactly as the tutorial data spells it.
            Assert.Equal("intoScene", TutorialManager.Instance.CurrentStep.StepId);

            // The dialog has several pages, each needing a tap until it is gone.
            TapWhileShown("DialogSkip");

            GameHost.AssertScene("missionScene");
            Assert.Equal("intro", TutorialManager.Instance.Progress.lastFinishedStep);
            Assert.Equal("batIntro", TutorialManager.Instance.CurrentStep.StepId);
        }

        [Fact]
        public void RestartLandsInThePhaseWhereTheTutorialStopped()
        {
            var dataPath = GameHost.Start();
            GameHost.Tap("CloseButton");
            TapWhileShown("DialogSkip");
            GameHost.AssertScene("missionScene");

            GameHost.Restart(dataPath);
            GameHost.Tap("CloseButton");

            GameHost.AssertScene("missionScene");
            // After a restart following only the intro, the game reopens the tutorial mission and
            // shows the first battle hint again.
            Assert.Equal("mission1", TutorialManager.Instance.CurrentPhase.partType);
            Assert.Equal("mission_tutorial", GameManager.Instance.Mission.GetSData().missionId);
            Assert.NotNull(Commands.Find("batIntro/Root/FinishButton"));
        }

        [Fact]
        public void HardStepsActivateOnTheirConditionsAndFinishOnTheRightTap()
        {
            var dataPath = GameHost.Start();
            GameHost.Tap("CloseButton");
            TapWhileShown("DialogSkip");
            GameHost.AssertScene("missionScene");
            var tutorial = TutorialManager.Instance;

            GameHost.Tap("batIntro/Root/FinishButton");
            Assert.Equal("billMain", tutorial.CurrentStep.StepId);
            GameHost.Tap("billMain/Root/FinishButton");
            // billSpecial waits for Bill's second turn (turns count from 0).
            Assert.Equal(TypeOfTutStepState.idle, tutorial.CurrentStep.State);
            // Three attacks pass turns until Bill acts again, at Turn 1; only then does
            // billSpecial become active.
            Tap("AttackButton");
            Tap("AttackButton");
            Tap("AttackButton");
            Assert.Equal(TypeOfTutStepState.active, tutorial.CurrentStep.State);
            Assert.Equal(1, CombatManager.Instance.Turn);
            Assert.Equal("bill", CombatManager.Instance.CurrentCharacter.DataId);
            Tap("SpellButton");
            Assert.Equal("phase1End", tutorial.CurrentStep.StepId);
            // The scripted turn gives the shield its target, so Bill's turn ends.
            Assert.True(Engine.RunUntil(() => CombatManager.Instance.CurrentCharacter.DataId != "bill", 10f));
            // Once the script has run out, the rats choose for themselves: their bite as a spell too.
            var enemyActions = new List<GameActionType>();
            // Records only attacks made while an enemy is acting, so the player's own spells are
            // not counted.
            CombatManager.Instance.AttackFinished += r => { if (CombatManager.Instance.IsEnemy) enemyActions.Add(r.AttackType); };
            FightToTheNextPhase();
            Assert.Contains(GameActionType.Spell, enemyActions);

            // After winning the first battle, the tutorial moves to character selection with the
            // second tutorial mission chosen.
            Assert.Equal("characterSelection", tutorial.CurrentPhase.partType);
            Assert.Equal("mission_tutorial_2", MissionManager.Instance.SelectedMission.missionId);
            GameHost.Restart(dataPath);
            GameHost.Tap("CloseButton");
            // The restart shows mission1 was saved as the last finished step.
            Assert.Equal("mission1", TutorialManager.Instance.Progress.lastFinishedStep);
        }

        [Fact]
        public void ChosenCharacterAndNameAreSaved()
        {
            var dataPath = StartAfterPhase("mission1");
            GameHost.AssertScene("missionScene");
            TapWhileShown("DialogSkip");
            Assert.Equal("selectCharacter", TutorialManager.Instance.CurrentStep.StepId);
            string chosen = null;
            // Captures the id of the character the screen selects, for comparing with the saved
            // main character.
            GuiCharacterSelectionScreen.Instance.SelectedChanged += c => chosen = c.dataId;

            GameHost.Tap("SelectRightButton");
            // The screen shows different power and toughness values for the selected character.
            Assert.NotEqual(GuiCharacterSelectionScreen.Instance.Power.text, GuiCharacterSelectionScreen.Instance.Toughness.text);
            GameHost.Tap("ContinueButton");
            GameHost.Type("NameInput", "Ann");
            GameHost.Tap("ConfirmButton");
            FightToTheNextPhase();
            GameHost.AssertScene("menuScene");
            GameHost.Restart(dataPath);
            GameHost.Tap("CloseButton");

            Assert.Equal("Ann", PlayerManager.Instance.PlayerName);
            Assert.Equal(chosen, PlayerManager.Instance.MainCharacter.dataId);
        }

        [Fact]
        public void MenuPhaseSelectsTheMissionAndFinishesTheHardTutorial()
        {
            var dataPath = StartAfterPhase("characterSelection");
            GameHost.AssertScene("menuScene");

            // The menu phase selects mission_1 through its own toggle, and the briefing step
            // finishes the hard tutorial.
            GameHost.Tap("selectMission/Root/MissionToggle");
            Assert.Equal("mission_1", MissionManager.Instance.SelectedMission.missionId);
            GameHost.Tap("briefing/Root/FinishButton");
            GameHost.Restart(dataPath);
            GameHost.Tap("CloseButton");

            GameHost.AssertScene("menuScene");
            Assert.True(TutorialManager.Instance.IsHardFinished);
            // Once the hard tutorial is finished, the menu-phase hint is not shown again.
            Assert.Null(Commands.Find("selectMission/Root/MissionToggle"));
        }

        [Fact]
        public void SoftHintShowsAndFinishesOnce()
        {
            var dataPath = GameHost.StartToMenu();
            GameHost.Tap("mission_2");
            GameHost.Tap("TutorialFourthSlot/Root/TargetButton");
            // One tap on the hint target marks the soft step finished.
            Assert.True(TutorialManager.Instance.IsStepFinished(TypeOfSoftTutStep.FourthCommandSlot));

            GameHost.Restart(dataPath);
            GameHost.Tap("CloseButton");
            GameHost.AssertScene("menuScene");
            GameHost.Tap("mission_2");

            // After the restart the mission screen still opens but the finished hint is not shown
            // again.
            Assert.NotNull(Commands.Find("PlayButton"));
            Assert.Null(Commands.Find("TutorialFourthSlot/Root/TargetButton"));
        }

        /// <summary>A new player whose saved tutorial progress has finished the given phase, started again.</summary>
        static string StartAfterPhase(string phase)
        {
            var dataPath = GameHost.Start();
            GameHost.Tap("CloseButton");
            // Edits the loaded progress in place and marks the given phase as the last finished
            // step.
            var progress = TutorialManager.Instance.Progress;
            progress.lastFinishedStep = phase;
            // Sending is unpaused so that the save is sent, and one second of engine time lets it
            // reach the server before the restart.
            BackendManager.Instance.IsPauseSending = false;
            BackendManager.Instance.UpdateUserData(TutorialManager.TUTORIAL_PROGRESS, progress.ToJson(), true);
            Engine.Run(1f);
            GameHost.Restart(dataPath);
            GameHost.Tap("CloseButton");
            return dataPath;
        }

        static void TapWhileShown(string path)
        {
            // Stops after 10 taps even if the element is still shown, and does nothing if it is
            // already gone.
            for (int i = 0; i < 10 && Commands.Find(path) != null; i++)
            {
                GameHost.Tap(path);
            }
        }

        /// <summary>Taps the battle button once it can be tapped.</summary>
        static void Tap(string button)
        {
            // The button name is the failure message, so a timed-out wait shows which button never
            // became tappable.
            Assert.True(Engine.RunUntil(() => Commands.Find(button)?.GetComponent<Button>().interactable == true, 30f), button);
            GameHost.Tap(button);
        }

        /// <summary>Attacks (and taps the tutorial hints shown) until the battle is won, then leaves the win screens.</summary>
        static void FightToTheNextPhase()
        {
            // Each pass taps a shown hint's FinishButton first, else attacks when the button is
            // interactable, else lets one second of engine time pass; after at most 100 passes it
            // taps DoneButton.
            for (int i = 0; i < 100 && Commands.Find("DoneButton") == null; i++)
            {
                if (Commands.Find("FinishButton") != null)
                {
                    GameHost.Tap("FinishButton");
                }
                else if (Commands.Find("AttackButton")?.GetComponent<Button>().interactable == true)
                {
                    GameHost.Tap("AttackButton");
                }
                else
                {
                    Engine.Run(1f);
                }
            }
            GameHost.Tap("DoneButton");
            TapWhileShown("ContinueButton");
        }
    }
}
