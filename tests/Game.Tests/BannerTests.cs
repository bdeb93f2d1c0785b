/*
 * Tests two things: the first-run flag across two sessions over one data folder, and the parental
 * gate that stands between the games banner and its link, which is served from a local server.
 */
using DRARITEC.Banner;
using DRARITEC.UI;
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

            // Reset without Engine.Start keeps the same DataFolder, so the second session reads
            // what the first one saved on Quit.
            EngineHost.Reset();
            BannerUtils.GameHaveBeenStarted();
            Assert.False(BannerUtils.IsFirstRunGame());
        }

        [Fact]
        public void EveryTapOnTheGamesBannerShowsTheParentalGateAndARightAnswerOpensTheLink()
        {
            using (new Engine.LocalServer(ServicesTests.OneBanner, "ads.example"))
            {
                ServicesTests.StartQuaroLor();
                Engine.RunUntil(() => Engine.Resolve<BaseUiController>().BundleUi != null, 1800);
                var log = Engine.CaptureLog();
                Engine.Resolve<BannerManager>().ShowBannerIfPossible();
                EngineHost.RunFrames(2);
                // The first pass answers wrong and the second answers right, and FindObjectOfType
                // must find the gate after each tap on the banner picture.
                foreach (var right in new[] { false, true })
                {
                    EngineHost.Tap(GameObject.Find("Picture"));
                    EngineHost.RunFrames(1);
                    var gate = Object.FindObjectOfType<ParentControlWindow>();
                    var named = int.Parse((string)Host.Make.Get(gate, "_question"));
                    // For a question of 0, 1 or 2, (named + 1) % 3 always differs from named; for
                    // example, 2 gives Shape0.
                    EngineHost.Tap(gate.transform.Find("Shape" + (right ? named : (named + 1) % 3)).gameObject, 2.5f);
                    EngineHost.RunFrames(1);
                }
                Assert.Contains("Application.OpenURL: http://shop.example/app", log);
            }
        }
    }
}
