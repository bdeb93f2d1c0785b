using System.IO;
using System.Linq;
using DRARITEC.Album;
using DRARITEC.DormeNo.UI;
using DRARITEC.DormeNo.View;
using DRARITEC.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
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

            Restart();
            Assert.Null(GameObject.Find("SecretChest"));
            Assert.Single(AlbumState().Data.StickerPacksStack);
        }

        [Fact]
        public void APackOpenedInTheAlbumGivesAStickerThatStaysStuckOnItsSlot()
        {
            var saved = Path.Combine(Path.GetDirectoryName(StartTests.Boot()), "Album.json");
            Host.Program.Run("wait 7");
            Host.Program.Run("tap SecretChest");
            Host.Program.Run("wait 5");
            var album = OpenAlbum();
            Host.Program.Run("tap ChestButton");
            Host.Program.Run("wait 1");
            for (var i = 1; i <= 3; i++)
            {
                Host.Program.Run("tap Sticker" + i);
                Host.Program.Run("wait 1.5");
            }
            Assert.Null(Object.FindObjectOfType<OpenChestWindow>());
            Assert.Empty(AlbumState().Data.StickerPacksStack);

            var sticker = album.StickersPanel.GetChild(album.StickersPanel.childCount - 1).GetComponent<StickerView>();
            var id = sticker.StickerDataModel.Data.Id;
            Stick(sticker, album.GetSlot(id));
            Assert.Equal(1, AlbumState().StikerCount);
            Assert.Contains("stickedCount: 1", Host.Program.Show());
            Host.Program.Run("tap AlbumWindowNew_/Close");
            Host.Program.Run("wait 5");
            Assert.Equal("LOC_Glade", SceneManager.GetActiveScene().name);
            Assert.IsType<GameplayInterface>(Object.FindObjectOfType<UIController>().OpenedInterface);
            Assert.Null(Object.FindObjectOfType<AlbumWindow>());

            Restart();
            Assert.True(OpenAlbum().GetSlot(id).IsSticked);
            Assert.Contains(id, File.ReadAllText(saved));
        }

        private static void Restart()
        {
            EngineHost.Quit();
            Host.Program.Start();
            for (var frame = 0; frame < 1800 && GameObject.Find("LocationView") == null; frame++)
            {
                EngineHost.RunFrames(1);
            }
            EngineHost.RunSeconds(1);
        }

        private static AlbumState AlbumState()
        {
            return ((UnityDI.Container)UnityDI.SceneObjectBinding.SceneObject.Builder).Resolve<AlbumState>();
        }

        private static AlbumWindow OpenAlbum()
        {
            Host.Program.Run("tap AlbumButton");
            Host.Program.Run("wait 4");
            Assert.Equal("AlbumScene", SceneManager.GetActiveScene().name);
            return Object.FindObjectOfType<AlbumWindow>();
        }

        /// <summary>
        /// Taps the sticker (the album turns to its page), then drags it onto the slot.
        /// </summary>
        private static void Stick(StickerView sticker, StickerSlotView slot)
        {
            EngineHost.Tap(sticker.gameObject);
            EngineHost.RunSeconds(1);
            EngineHost.Drag(sticker.gameObject, sticker.transform.position, slot.transform.position, 10);
            EngineHost.RunSeconds(1);
        }
    }
}
