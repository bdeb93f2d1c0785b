/*
 * Tracks a sticker album: the stack of unopened packs, every sticker obtained so far, and progress
 * toward a bonus pack earned from duplicates. The album is loaded through IAlbumSerializer once
 * dependencies are injected, and most changes save it right away. Packs join the stack through
 * AddStickerPack, CustomAddStickerPack, Fill or a purchase whose store id contains "chest";
 * premium packs go to the front and others to the back. OpenNextPack takes the front pack,
 * resolves the matching StickersPack from the DI container to make its stickers, and marks each
 * one new or duplicate. Stick marks a sticker as stuck and raises Filled once the whole album is
 * stuck, while duplicate events fill DuplicatesProgress toward a free random pack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Audio;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.State;
using DRARITEC.Statistics;
using DRARITEC.UI;
using UnityDI;
using UnityEngine;

namespace DRARITEC.Album
{
    /// <summary>
    /// Persisted album contents; the serializer saves and loads the whole object at once.
    /// </summary>
    public class AlbumData
    {
        /// <summary>
        /// Queue of packs not yet opened; index 0 is opened next, and AddChest keeps premium packs
        /// at the front.
        /// </summary>
        public List<StickerPackData> StickerPacksStack = new List<StickerPackData>();
        /// <summary>
        /// One entry per distinct sticker id obtained; duplicates are never added here.
        /// </summary>
        public List<Sticker> AllStickers = new List<Sticker>();
        public List<AlbumPrizes> AlbumPrizes = new List<AlbumPrizes>();
        public bool KubaAllreadyGet;
        public bool KinoAlreadyGet;
        /// <summary>
        /// Fraction toward the next free pack, raised by 0.05 per duplicate and reset to 0 on
        /// reaching 1.
        /// </summary>
        public float DuplicatesProgress;
    }

    public class AlbumState : IDependent
    {
        /// <summary>
        /// Number of stuck stickers that makes IsFilledForKino true.
        /// </summary>
        public const int StickersToGetKino = 60;

        #region Vars
        public bool ShowProgressDetailsWindowOnAwake;

        /// <summary>
        /// Latched results of IsFilled and IsFilledForKino: once computed as true they stay true
        /// until the setters clear them.
        /// </summary>
        private bool _isFilled;
        private bool _isFilledForKino;
        #endregion

        #region Events
        public event Action Filled;
        public event Action DuplicateGiven;
        #endregion

        #region Properties
        [Dependency]
        public DormeNo.InAppPurchase.PurchaseProcessor PurchaseProcessor { get; set; }

        [Dependency]
        public Container Container { get; set; }

        [Dependency]
        public AlbumSettings AlbumSettings { get; set; }

        [Dependency]
        public BaseUiController UiController { get; set; }

        [Dependency]
        public IAlbumSerializer AlbumSerializer { get; set; }

        public int UnopenedChestsCount { get { return Data.StickerPacksStack.Count; } }

        /// <summary>
        /// True for an empty stack as well, so callers see "premium" when there is nothing left to
        /// open.
        /// </summary>
        public bool NextPackIsPremium
        {
            get
            {
                if (Data.StickerPacksStack.Count == 0)
                {
                    return true;
                }

                return Data.StickerPacksStack[0].IsPremium;
            }
        }

        public AlbumData Data;

        public bool IsFilled
        {
            get
            {
                if (_isFilled)
                {
                    return _isFilled;
                }

                // Both conditions are needed: the owned count must match the configured count, and
                // every owned sticker must be stuck, not just opened.
                _isFilled = Data.AllStickers.Count == AlbumSettings.Stickers.Length &&
                            Data.AllStickers.All(s => s.StickerState == StickerStates.Sticked);

                return _isFilled;
            }
            set { _isFilled = value; }
        }

        public bool IsFilledForKino
        {
            get
            {
                if (_isFilledForKino)
                {
                    return _isFilledForKino;
                }

                // Counts stuck stickers only, so opened but unstuck ones do not count toward the
                // threshold.
                _isFilledForKino = Data.AllStickers.Count(x => x.StickerState == StickerStates.Sticked) >= StickersToGetKino;
                return _isFilledForKino;
            }
            set { _isFilledForKino = value; }
        }

        public bool IsAllStickersAcquired
        {
            get
            {
                // Compares the owned count with the number of randomizable stickers only, ignoring
                // stickers that can come only from static packs.
                var randomablesStickers = AlbumSettings.Stickers.Count(s => s.IsRandomizable);

                return Data.AllStickers.Count == randomablesStickers;
            }
        }

        public float DuplicatesProgress
        {
            get { return Data.DuplicatesProgress; }
            private set { Data.DuplicatesProgress = value; }
        }

        public float FillProgress
        {
            get
            {
                // Example: 30 stuck stickers out of 120 configured gives 0.25.
                return (float)Data.AllStickers.Count(s => s.StickerState == StickerStates.Sticked) /
                       (float)AlbumSettings.Stickers.Length;
            }
        }

        public int StikerCount
        {
            get
            {
                return Data.AllStickers.Count(s => s.StickerState == StickerStates.Sticked);
            }
        }

        public int AllStickerCount
        {
            get
            {
                return AlbumSettings.Stickers.Length;
            }
        }

        public string ProgressText
        {
            get
            {
                // Produces text such as "30/120" from the same counts as FillProgress.
                return Data.AllStickers.Count(s => s.StickerState == StickerStates.Sticked) + "/" +
                       AlbumSettings.Stickers.Length;
            }
        }
        #endregion

        /// <summary>
        /// Stickers that have been opened but not stuck yet; a new list is built on every access.
        /// </summary>
        public List<Sticker> UstickedStickers { get { return Data.AllStickers.Where(s => s.StickerState == StickerStates.Opened).ToList(); } }

        /// <summary>
        /// The stack must not be empty: Open reads index 0 without checking, so callers should
        /// check UnopenedChestsCount first.
        /// </summary>
        public List<Sticker> OpenNextPack()
        {
            return Open(Data.StickerPacksStack);
        }

        #region IDependent
        /// <summary>
        /// Runs after injection, so AlbumSerializer and PurchaseProcessor are set; a null load
        /// starts an empty album.
        /// </summary>
        public void OnInjected()
        {
            Data = AlbumSerializer.Load();

            if (Data == null)
            {
                Data = new AlbumData();
            }
            PurchaseProcessor.ProductPurchased += PurchaseProcessor_ProductPurchased;
        }

        /// <summary>
        /// Any store id containing "chest" grants three premium packs. The first two are added
        /// silently, and only the third goes through AddStickerPack, which may open the reward
        /// window with "AlbumBuyChestContent".
        /// </summary>
        private void PurchaseProcessor_ProductPurchased(string storeId)
        {
            if (storeId.Contains("chest"))
            {
                var pack = Container.Resolve<StickersPack>("PremiumStickerPack");
                pack.SetPremium();

                var pack2 = Container.Resolve<StickersPack>("PremiumStickerPack");
                pack2.SetPremium();
                var pack3 = Container.Resolve<StickersPack>("PremiumStickerPack");
                pack3.SetPremium();
                CustomAddStickerPack(pack);
                CustomAddStickerPack(pack2);
                AddStickerPack(pack3, "AlbumBuyChestContent");
                StatsCollector.LogEvent("Inapp_chest", new Dictionary<string, string> { { "chest_gained", StatsCollector.GetChestGained()}, { "stick_pasted", StatsCollector.GetStickOpened()} });
            }
        }
        #endregion

        #region Private
        private void OnFilled()
        {
            Action handler = Filled;
            if (handler != null) handler();
        }

        /// <summary>
        /// Removes the front pack before opening it, then picks the pack implementation by the
        /// runtime type of its data. A static pack is given its stored ids first so it yields
        /// exactly those stickers. Each sticker is subscribed for duplicate reporting and set to
        /// Opened; an id already in AllStickers marks it a duplicate, otherwise it is recorded as
        /// acquired. A single Save then stores both the shorter stack and the new stickers.
        /// </summary>
        private List<Sticker> Open(List<StickerPackData> stack)
        {
            var pack = stack[0];
            stack.RemoveAt(0);

            var stickers = new List<Sticker>();
            if (pack is RandomStickerPackData)
            {
                stickers = Container.Resolve<StickersPack>("RandomStickerPack").Open();
            }
            else if (pack is PremiumStickerPackData)
            {
                stickers = Container.Resolve<StickersPack>("PremiumStickerPack").Open();
            }
            else if (pack is StaticStickerPackData)
            {
                var stickerPack = Container.Resolve<StickersPack>("StaticStickerPack") as StaticStickerPack;
                var stickerPackData = pack as StaticStickerPackData;
                stickerPack.Init(stickerPackData.Stickers);
                stickers = stickerPack.Open();
            }

            foreach (var sticker in stickers)
            {
                sticker.DuplicateGiven += StickerOnDuplicateGiven;
                sticker.StickerState = StickerStates.Opened;
                // Matching is by Data.Id, so two stickers with the same id in one pack leave the
                // second one marked as a duplicate.
                if (Data.AllStickers.Any(s => s.Data.Id == sticker.Data.Id))
                {
                    sticker.IsDuplicate = true;
                }
                else
                {
                    sticker.IsAcquired = true;
                    Data.AllStickers.Add(sticker);
                }
            }
            Save();
            return stickers;
        }

        /// <summary>
        /// Handles a duplicate reported by a sticker. Each call adds 0.05, so a free pack comes
        /// after about twenty duplicates, allowing for float rounding. DuplicateGiven is raised
        /// before the threshold check, so listeners see the value before it resets. On reaching 1
        /// the progress goes back to 0, dropping any excess, and a random pack is added with the
        /// "CollectRewardContent" reward window.
        /// </summary>
        private void StickerOnDuplicateGiven()
        {
            DuplicatesProgress += 0.05f;

            Action handler = DuplicateGiven;
            if (handler != null) handler();

            if (DuplicatesProgress >= 1.0f)
            {
                StatsCollector.LogEvent("Album_chest_gained", null);
                Sound.ChestReward.Play();
                DuplicatesProgress = 0;
                AddStickerPack(Container.Resolve<StickersPack>("RandomStickerPack"), "CollectRewardContent");
            }
            Save();
        }

        /// <summary>
        /// Queues static packs holding every configured sticker in order, three ids per pack. For
        /// example, 7 stickers give packs of 3, 3 and 1 ids, and the last pack keeps empty strings
        /// in its two unused slots. This method adds packs without calling Save.
        /// </summary>
        public void Fill()
        {
            var stickersCounter = 0;
            while (stickersCounter < AlbumSettings.Stickers.Length)
            {
                var stickerPack = Container.Resolve<StickersPack>("StaticStickerPack") as StaticStickerPack;
                var ids = new[] { string.Empty, string.Empty, string.Empty };

                for (var i = 0; i < 3 && stickersCounter < AlbumSettings.Stickers.Length; i++)
                {
                    ids[i] = AlbumSettings.Stickers[stickersCounter].Id;
                    stickersCounter++;
                }

                stickerPack.Init(ids);

                AddChest(stickerPack.Data);
            }
        }

        /// <summary>
        /// True if anything album-related exists: opened stickers waiting to be stuck, unopened
        /// packs, or stuck stickers.
        /// </summary>
        public bool CheckAlbumButton()
        {
            var hasSticked = UstickedStickers.Count > 0;
            var hasChests = UnopenedChestsCount > 0;
            var hasStickers = Data.AllStickers.Count(s => s.StickerState == StickerStates.Sticked) > 0;

            if (hasSticked || hasChests || hasStickers)
                return true;

            return false;
        }

        /// <summary>
        /// Static packs with a zero-length id array are skipped. Premium packs are inserted at
        /// index 0 so they are opened first, and all other packs are appended.
        /// </summary>
        private void AddChest(StickerPackData data)
        {
            var staticStickerPackData = data as StaticStickerPackData;
            if (staticStickerPackData != null && staticStickerPackData.Stickers.Length == 0)
                return;

            if (Data.StickerPacksStack.Count > 0)
            {
                var index = data.IsPremium ? 0 : Data.StickerPacksStack.Count;
                Data.StickerPacksStack.Insert(index, data);
            }
            else
            {
                Data.StickerPacksStack.Add(data);
            }
        }

        /// <summary>
        /// Adds a pack and saves without showing any window; customContentName is not used here.
        /// </summary>
        public void CustomAddStickerPack(StickersPack pack, string customContentName = null)
        {
            AddChest(pack.Data);
            Save();
        }

        /// <summary>
        /// Opens RewardWindow with the named content, or with "RewardContent" when the name is null
        /// or empty.
        /// </summary>
        private void ShowWindowWithChest(string customContentName, bool isPremium)
        {
            var rewardWindow = UiController.OpenWindow("RewardWindow") as RewardWindow;
            CustomContentWindow rewardWindowCustomContent = rewardWindow;
            if (rewardWindowCustomContent != null)
            {
                if (string.IsNullOrEmpty(customContentName))
                {
                    rewardWindowCustomContent.SetContent("RewardContent");
                }
                else
                {
                    rewardWindowCustomContent.SetContent(customContentName);
                }
                if (customContentName == "MultiRewardContent" || customContentName == "AlbumBuyChestContent") rewardWindow.IsPremiumReward = true;
            }
            // Assigned last, so the pack's own premium flag decides IsPremiumReward.
            rewardWindow.IsPremiumReward = isPremium;
        }

        /// <summary>
        /// The pack is always queued and saved, but the reward window is shown only when the UI
        /// controller has finished initializing.
        /// </summary>
        public void AddStickerPack(StickersPack pack, string customContentName = null)
        {
            AddChest(pack.Data);
            if (UiController.IsInitialized)
            {
                ShowWindowWithChest(customContentName, pack.Data.IsPremium);
            }
            Save();
        }

        /// <summary>
        /// Saves before checking IsFilled. Because IsFilled latches, every later Stick call on a
        /// full album raises Filled again.
        /// </summary>
        public void Stick(Sticker stickerData)
        {
            stickerData.StickerState = StickerStates.Sticked;
            Save();

            if (IsFilled)
                OnFilled();
        }

        public void Save()
        {
           // Writes the whole AlbumData, including the stack, stickers and duplicate progress.
           AlbumSerializer.Save(Data);
        }
        #endregion
    }
}
