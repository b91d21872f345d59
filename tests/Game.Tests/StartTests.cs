using UnityEngine.SceneManagement;
using Xunit;

namespace BAT.Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashHandsOnToLoadingScene()
        {
            GameHost.Start();

            Assert.Equal("loadingScene", SceneManager.GetActiveScene().name);
        }
    }
}
