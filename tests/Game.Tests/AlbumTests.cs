/*
 * Drives the game through the host's text commands (wait, tap, show) and the engine's Tap, Drag
 * and RunSeconds, playing the album flow from boot through to the saved file. StartTests.Boot
 * returns a path whose folder holds Album.json, which the tests read directly. Restart quits and
 * starts the program again, so a test can check what remains afterwards. AlbumWith seeds
 * AlbumState before the album opens, and Stick taps a sticker and then drags it onto a slot. Game
 * state is read back through Engine.Resolve<AlbumState>() and the objects in the scene.
 */
using System.IO;
using System.Linq;
using DRARITEC.Album;
using DRARITEC.DormeNo;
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
            // Album.json sits in the same folder as the path Boot returns, so the file can be
            // checked while the game runs and after a restart.
            var saved = Path.Combine(Path.GetDirectoryName(StartTests.Boot()), "Album.json");
            Host.Program.Run("wait 7");
            Host.Program.Run("tap SecretChest");
            Host.Program.Run("wait 1");

            var reward = Object.FindObjectOfType<RewardWindow>();
            Assert.NotNull(reward.GetComponentInChildren<RewardContentAnimationProxy>());
            Assert.Equal("RewardContent(Clone)", reward.Content.name);
            // Right after opening, the chest is already gone and the premium pack is already
            // written to Album.json, before the reward window closes.
            Assert.Null(GameObject.Find("SecretChest"));
            Assert.Contains("PremiumStickerPackData", File.ReadAllText(saved));
            Host.Program.Run("wait 4");
            // Four more seconds close the reward window; Unity's overloaded == makes a destroyed
            // window compare equal to null.
            Assert.True(reward == null);

            // After a restart the chest stays gone and the stack holds exactly one pack, so the
            // chest gives its pack only once.
            Restart();
            Assert.Null(GameObject.Find("SecretChest"));
            Assert.Single(Engine.Resolve<AlbumState>().Data.StickerPacksStack);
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
            // One tap on each of Sticker1, Sticker2 and Sticker3, with 1.5 s after each, works
            // through the pack; after that no open-chest window is left and the stack is empty.
            for (var i = 1; i <= 3; i++)
            {
                Host.Program.Run("tap Sticker" + i);
                Host.Program.Run("wait 1.5");
            }
            Assert.Null(Object.FindObjectOfType<OpenChestWindow>());
            Assert.Empty(Engine.Resolve<AlbumState>().Data.StickerPacksStack);

            // The panel's last child is taken, and its Data.Id picks the slot it belongs on, which
            // is also reused after the restart.
            var sticker = album.StickersPanel.GetChild(album.StickersPanel.childCount - 1).GetComponent<StickerView>();
            var id = sticker.StickerDataModel.Data.Id;
            var slot = album.GetSlot(id);
            Stick(sticker, slot);
            Assert.Equal(1, Engine.Resolve<AlbumState>().StikerCount);
            // The slot was dropped on where it is shown, and the album stays on its page.
            Assert.True(new Rect(0, 0, Screen.width, Screen.height).Contains(slot.transform.position));
            Assert.Equal(slot.GetComponentInParent<PageView>(), album.CurrentPageView);
            Assert.Equal(album.CurrentPageView, Object.FindObjectOfType<SnapScroll>().DetectPage());
            Assert.Contains("stickedCount: 1", Host.Program.Show());
            Host.Program.Run("tap AlbumWindowNew_/Close");
            Host.Program.Run("wait 5");
            Assert.Equal("LOC_Glade", SceneManager.GetActiveScene().name);
            Assert.IsType<GameplayInterface>(Object.FindObjectOfType<UIController>().OpenedInterface);
            Assert.Null(Object.FindObjectOfType<AlbumWindow>());

            // After the restart the same slot is still stuck and the sticker id appears in
            // Album.json.
            Restart();
            Assert.True(OpenAlbum().GetSlot(id).IsSticked);
            Assert.Contains(id, File.ReadAllText(saved));
        }

        [Theory]
        [InlineData(30, AlbumPrizes.Chest30)]
        [InlineData(60, AlbumPrizes.Kino, AlbumPrizes.Chest30)]
        [InlineData(114, AlbumPrizes.Kuba, AlbumPrizes.Chest30, AlbumPrizes.Kino, AlbumPrizes.Chest80, AlbumPrizes.Chest100)]
        public void TheStickerThatReachesAPrizeCountGivesThePrize(int count, AlbumPrizes prize, params AlbumPrizes[] earlier)
        {
            // With count 60, 59 stickers are stuck, one more is opened, and Chest30 and Kino are
            // already given; the sticker then goes on slot "S060", since {0:000} pads to three
            // digits (30 gives S030, 114 gives S114).
            var album = AlbumWith(count - 1, earlier);
            Assert.DoesNotContain(prize, Engine.Resolve<AlbumState>().Data.AlbumPrizes);

            Stick(album.StickersPanel.GetComponentInChildren<StickerView>(), album.GetSlot(string.Format("S{0:000}", count)));
            Assert.Equal(count, Engine.Resolve<AlbumState>().StikerCount);
            Assert.Contains(prize, Engine.Resolve<AlbumState>().Data.AlbumPrizes);
            // Of these prizes, only Chest30 is expected to put a premium pack on the stack.
            Assert.Equal(prize == AlbumPrizes.Chest30, Engine.Resolve<AlbumState>().Data.StickerPacksStack.Any(p => p.IsPremium));
            // The prize view holds the progress until its collect button closes it.
            Assert.Contains("stickedCount: " + (count - 1), Host.Program.Show());
            Host.Program.Run("tap Prize/Get");
            Host.Program.Run("wait 1");
            Assert.DoesNotContain("Prize/Get", Host.Program.Show());
            Assert.Contains("stickedCount: " + count, Host.Program.Show());
        }

        [Fact]
        public void AStickerDroppedOnAnotherSlotGoesBackToThePanel()
        {
            var album = AlbumWith(0);
            var sticker = album.StickersPanel.GetComponentInChildren<StickerView>();

            // AlbumWith(0) opens only catalogue entry 0; dropping it on S002 counts nothing and
            // returns the sticker under the panel.
            Stick(sticker, album.GetSlot("S002"));
            Assert.Equal(0, Engine.Resolve<AlbumState>().StikerCount);
            Assert.False(album.GetSlot("S002").IsSticked);
            Assert.Equal(album.StickersPanel, sticker.transform.parent);
        }

        [Fact]
        public void TwentyDuplicatesGiveOneRandomPackWithACollectRewardWindow()
        {
            StartTests.Boot();
            var state = Engine.Resolve<AlbumState>();
            state.Data.AllStickers.Add(new Sticker(state.AlbumSettings.Stickers[0]) { StickerState = StickerStates.Sticked });
            for (var pack = 0; pack < 7; pack++)
            {
                // Seven packs of three S001 each give 21 opened stickers, all of the same entry
                // that is already stuck.
                state.Data.StickerPacksStack.Add(new StaticStickerPackData { Stickers = new[] { "S001", "S001", "S001" } });
            }
            var duplicates = Enumerable.Range(0, 7).SelectMany(_ => state.OpenNextPack()).ToList();

            // The first 19 leave the stack empty; the 20th adds one RandomStickerPackData and sets
            // DuplicatesProgress back to 0; the 21st is never processed.
            duplicates.Take(19).ToList().ForEach(sticker => sticker.ProcessAfterOpening());
            Assert.Empty(state.Data.StickerPacksStack);
            duplicates[19].ProcessAfterOpening();
            Assert.IsType<RandomStickerPackData>(Assert.Single(state.Data.StickerPacksStack));
            Assert.Equal(0, state.DuplicatesProgress);
            // One second of play lets the collect reward window appear.
            EngineHost.RunSeconds(1);
            Assert.Equal("CollectRewardContent(Clone)", Object.FindObjectOfType<RewardWindow>().Content.name);
        }

        /// <summary>
        /// Boots with the first stickers of the catalogue stuck and the next one opened, the
        /// prizes already given, and opens the album.
        /// </summary>
        private static AlbumWindow AlbumWith(int stuck, params AlbumPrizes[] prizes)
        {
            StartTests.Boot();
            var state = Engine.Resolve<AlbumState>();
            // i runs from 0 to stuck inclusive: stuck 2 adds entries 0 and 1 as Sticked and entry
            // 2 as Opened, so exactly one sticker waits in the panel.
            for (var i = 0; i <= stuck; i++)
            {
                state.Data.AllStickers.Add(new Sticker(state.AlbumSettings.Stickers[i]) { StickerState = i < stuck ? StickerStates.Sticked : StickerStates.Opened });
            }
            state.Data.AlbumPrizes.AddRange(prizes);
            return OpenAlbum();
        }

        private static void Restart()
        {
            EngineHost.Quit();
            Host.Program.Start();
            // Runs until a LocationView object exists, with 1800 as the limit passed to RunUntil,
            // and then one more second.
            Engine.RunUntil(() => GameObject.Find("LocationView") != null, 1800);
            EngineHost.RunSeconds(1);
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
            // Both positions are read after the tap and a second's wait, so they reflect the page
            // the album turned to.
            EngineHost.Drag(sticker.gameObject, sticker.transform.position, slot.transform.position, 10);
            EngineHost.RunSeconds(1);
        }
    }
}
