using QuaroLor;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BannerTests
    {
        [Fact]
        public void FirstRunFlagLastsTheFirstSessionOnlyThroughSavedPrefs()
        {
            Engine.Start();
            BannerUtils.GameHaveBeenStarted();
            Assert.True(BannerUtils.IsFirstRunGame());
            EngineHost.Quit();

            EngineHost.Reset();
            BannerUtils.GameHaveBeenStarted();
            Assert.False(BannerUtils.IsFirstRunGame());
        }
    }
}
