using System.IO;
using DRARITEC.Album;
using DRARITEC.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Sticker packs and the album, played from the host's boot scene.
    /// </summary>
    public class AlbumTests
    {
        [Fact]
        public void TheGladesSecretChestGivesOnePremiumPackWithARewardWindowOnce()
        {
            var saved = Path.Combine(Path.GetDirectoryName(StartTests.Boot()), "Album.json");
            Host.Program.Run("wait 7");
            Host.Program.Run("tap SecretChest");
            Host.Program.Run("wait 1");

            var reward = Object.FindObjectOfType<RewardWindow>();
            Assert.NotNull(reward.GetComponentInChildren<RewardContentAnimationProxy>());
            Assert.Equal("RewardContent(Clone)", reward.Content.name);
            Assert.Null(GameObject.Find("SecretChest"));
            Assert.Contains("PremiumStickerPackData", File.ReadAllText(saved));
            Host.Program.Run("wait 4");
            Assert.True(reward == null);

            EngineHost.Quit();
            Host.Program.Start();
            for (var frame = 0; frame < 1800 && GameObject.Find("LocationView") == null; frame++)
            {
                EngineHost.RunFrames(1);
            }
            EngineHost.RunSeconds(1);
            Assert.Null(GameObject.Find("SecretChest"));
            Assert.Single(((UnityDI.Container)UnityDI.SceneObjectBinding.SceneObject.Builder).Resolve<AlbumState>().Data.StickerPacksStack);
        }
    }
}
