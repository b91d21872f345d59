/*
 * Covers start-up: a new player loading into the tutorial with the bundled 1500 soft, a returning
 * player's saved progress and daily reward, choosing a configs version, and a reset from the debug
 * screen. Where saving matters, a test restarts on the same data path and checks what came back.
 */
using BAT.DailyRewards;
using BAT.Host;
using BAT.Tutorial;
using TMPro;
using UnityEngine;
using Xunit;

namespace BAT.Tests
{
    public class StartTests
    {
        [Fact]
        public void NewPlayerLoadsWithProgressIntoTheTutorialsFirstScene()
        {
            GameHost.Start();
            var loading = Commands.Find("LoadingText").GetComponent<TextMeshProUGUI>();
            // Loading has not moved before CloseButton is tapped; afterwards the test waits up to
            // 10 seconds for the percentage to change.
            Assert.Equal("00%", loading.text);

            Assert.Null(Commands.Tap("CloseButton"));
            Assert.True(Engine.RunUntil(() => loading.text != "00%", 10f));
            GameHost.AssertScene("introScene");
            Assert.Equal(1500, PlayerManager.Instance.GetCurrencyBalance("soft"));
            Assert.False(TutorialManager.Instance.IsHardFinished);
        }

        [Fact]
        public void ReturningPlayerKeepsProgressAndSeesTheDailyRewardUntilClaimed()
        {
            var dataPath = GameHost.StartToMenu();
            Assert.True(GuiDailyRewardsScreen.Instance.IsActive);
            GameHost.Tap("GuiDailyRewardsScreen/Root/CloseButton");
            int balance = PlayerManager.Instance.GetCurrencyBalance("soft");
            // Menu start has already raised soft above the 1500 a new player gets, so the restart
            // check below shows kept progress.
            Assert.True(balance > 1500);
            // A four-sample clip generated here is saved to the sound cache; after the restart it
            // must still be listed.
            GameSoundManager.Instance.SaveAudioclip("click", AudioClip.Create("click", 4, 1, 44100, false), "v1");

            // Skip off: only the saved tutorial progress keeps the player out of the tutorial.
            GameHost.Restart(dataPath);
            GameHost.Tap("SkipTutorialToggle");
            GameHost.Tap("CloseButton");
            GameHost.AssertScene("menuScene");
            Assert.Equal(balance, PlayerManager.Instance.GetCurrencyBalance("soft"));
            // After it was closed in the first run, the daily reward screen is not created again
            // on the restart.
            Assert.Null(GuiDailyRewardsScreen.Instance);
            Assert.True(TutorialManager.Instance.IsTutorialQuestCompleted);
            Assert.Contains(GameSoundManager.Instance.Cached.sounds, s => s.clipName == "click");
        }

        [Fact]
        public void ChosenConfigsVersionIsLoadedAndTheTutorialSkipped()
        {
            GameHost.Start();
            GameHost.Tap("GameDev");
            GameHost.Tap("SkipTutorialToggle");
            GameHost.Tap("CloseButton");

            GameHost.AssertScene("menuScene");
            // Tapping GameDev on the loading screen picks that configs version, and the skip
            // toggle leaves the tutorial finished.
            Assert.Equal(TypeOfConfigs.GameDev, GameManager.Instance.ConfigsVersion);
            Assert.Equal(1500, PlayerManager.Instance.GetCurrencyBalance("soft"));
            Assert.True(TutorialManager.Instance.IsHardFinished);
        }

        [Fact]
        public void ResetFromTheDebugScreenBringsTheNewPlayerBack()
        {
            var dataPath = GameHost.StartToMenu();
            GameHost.Tap("GuiDailyRewardsScreen/Root/CloseButton");
            GameHost.Tap("mission_1");
            GameHost.Tap("PlayButton");
            GameHost.AssertScene("missionScene");

            // The reset button only exists once the reset screen is open.
            Assert.Null(Commands.Find("ResetButton"));
            GameHost.Tap("ResetScreenButton");
            GameHost.Tap("ResetButton");
            GameHost.AssertScene("menuScene");
            Assert.Equal(1500, PlayerManager.Instance.GetCurrencyBalance("soft"));
            // The reset leaves the mission with the time scale back at normal speed.
            Assert.Equal(1f, Time.timeScale);

            // With skip switched off, landing in the intro again shows that the reset also cleared
            // the saved tutorial progress.
            GameHost.Restart(dataPath);
            GameHost.Tap("SkipTutorialToggle");
            GameHost.Tap("CloseButton");
            GameHost.AssertScene("introScene");
        }
    }
}
