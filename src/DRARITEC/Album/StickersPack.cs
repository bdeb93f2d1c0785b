/*
 * Defines sticker data and stickers, the pack descriptors kept in the album's stack, and the pack
 * types that turn a descriptor into stickers. Each StickersPack subclass creates its own
 * descriptor in its constructor and reads the configured sticker list from injected AlbumSettings
 * when Open is called. The random pack rolls one rare or golden slot and fills the rest with
 * simple stickers. The premium pack adds counters that force a golden or rare sticker after a run
 * of packs without one, and prefers stickers the album does not yet own. The static pack returns
 * the stickers for a fixed list of ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityDI;
using UnityEngine;

namespace DRARITEC.Album
{
    /// <summary>
    /// Serializable so arrays of it can be edited in the AlbumSettings asset.
    /// </summary>
    [Serializable]
    public class StickerData
    {
        public string Id;
        public bool IsRandomizable;
        public DormeNo.StickerTypes StickerType;
    }

    /// <summary>
    /// Runtime instance of a configured sticker; several instances can share one StickerData.
    /// </summary>
    public class Sticker
    {
        public event Action DuplicateGiven;

        public DormeNo.StickerStates StickerState;

        public bool IsAcquired;

        public Sticker(StickerData data)
        {
            Data = data;
        }

        public StickerData Data { get; private set; }

        public bool IsDuplicate { get; set; }

        /// <summary>
        /// Raises DuplicateGiven only for stickers that AlbumState.Open marked as duplicates;
        /// AlbumState subscribes during Open.
        /// </summary>
        public void ProcessAfterOpening()
        {
            if (IsDuplicate)
            {
                OnDuplicateGiven();
            }
        }

        private void OnDuplicateGiven()
        {
            Action handler = DuplicateGiven;
            if (handler != null) handler();
        }
    }

    public class StickerPackData
    {
        public bool IsPremium;
    }

    /// <summary>
    /// Ids of the stickers a static pack must yield, in order.
    /// </summary>
    public class StaticStickerPackData : StickerPackData
    {
        public string[] Stickers;
    }

    public class RandomStickerPackData : StickerPackData
    {
    }

    public class PremiumStickerPackData : StickerPackData
    {
    }

    public abstract class StickersPack : IDependent
    {
        /// <summary>
        /// Pack size used by RandomStickerPack to top up its result with simple stickers.
        /// </summary>
        protected const int AmountStickersInThePack = 3;

        /// <summary>
        /// Kept out of JSON serialization; the settings come from injection, not from saved data.
        /// </summary>
        [JsonIgnore]
        [Dependency]
        public AlbumSettings AlbumSettings { get; set; }

        /// <summary>
        /// Set by each subclass constructor, so it is non-null for every concrete pack.
        /// </summary>
        public StickerPackData Data { get; protected set; }

        public virtual void OnInjected()
        {
        }

        /// <summary>
        /// Flags the descriptor so that AlbumState.AddChest puts this pack at the front of the
        /// stack.
        /// </summary>
        public void SetPremium()
        {
            Data.IsPremium = true;
        }

        public abstract List<Sticker> Open();
    }

    public class AllStickersPack : StickersPack
    {
        public int OpenedCount;

        /// <summary>
        /// Continues from OpenedCount, so a second call returns only stickers not returned before.
        /// For example, with 10 configured stickers and OpenedCount 4, it returns 6 stickers and
        /// leaves OpenedCount at 10; after that it returns an empty list.
        /// </summary>
        public override List<Sticker> Open()
        {
            var openedSticers = new List<Sticker>();
            for (var i = OpenedCount; i < AlbumSettings.Stickers.Length; i++)
            {
                var data = AlbumSettings.Stickers[i];
                openedSticers.Add(new Sticker(data));
                OpenedCount++;
            }

            return openedSticers;
        }
    }

    public class RandomStickerPack : StickersPack
    {
        public RandomStickerPack()
        {
            Data = new RandomStickerPackData();
        }

        /// <summary>
        /// Draws only from randomizable stickers and returns an empty list if there are none.
        /// Random.Range with floats includes both ends, and with ints it excludes the maximum. Roll
        /// 1 gives a golden sticker at 1%; otherwise roll 2 gives a rare one at 9%, or about 8.9%
        /// overall. The remaining slots, up to three, get simple stickers. The chosen tier needs at
        /// least one entry for the index to be valid.
        /// </summary>
        public override List<Sticker> Open()
        {
            var result = new List<Sticker>();
            var stickers = AlbumSettings.Stickers.Where(sticker => sticker.IsRandomizable).ToArray();
            if (stickers.Length == 0)
                return result;

            var chance = UnityEngine.Random.Range(0.0f, 1.0f);
            if (chance <= 0.01f)
            {
                var specialStickers = stickers.Where(sticker => sticker.StickerType == DormeNo.StickerTypes.Golden).ToArray();
                result.Add(new Sticker(specialStickers[UnityEngine.Random.Range(0, specialStickers.Length)]));
            }
            else
            {
                chance = UnityEngine.Random.Range(0.0f, 1.0f);
                if (chance <= 0.09f)
                {
                    var specialStickers = stickers.Where(sticker => sticker.StickerType == DormeNo.StickerTypes.Rare).ToArray();
                    result.Add(new Sticker(specialStickers[UnityEngine.Random.Range(0, specialStickers.Length)]));
                }
            }

            var commonStickers = stickers.Where(sticker => sticker.StickerType == DormeNo.StickerTypes.Simple).ToArray();

            for (var i = result.Count; i < AmountStickersInThePack; i++)
                result.Add(new Sticker(commonStickers[UnityEngine.Random.Range(0, commonStickers.Length)]));

            return result;
        }
    }

    public class StaticStickerPack : StickersPack
    {
        public StaticStickerPack()
        {
            Data = new StaticStickerPackData();
        }

        /// <summary>
        /// Typed view of Data, set to a StaticStickerPackData by the constructor.
        /// </summary>
        private StaticStickerPackData _data { get { return Data as StaticStickerPackData; } }

        /// <summary>
        /// Must be called before Open, which reads these ids.
        /// </summary>
        public void Init(string[] stickers)
        {
            _data.Stickers = stickers;
        }

        public override List<Sticker> Open()
        {
            // Looks up each id in the settings and keeps the id order. Ids with no matching
            // setting are dropped, and SingleOrDefault throws if two settings share one id.
            var stickerDatas =
                _data.Stickers.Select(
                    stickerId =>
                    AlbumSettings.Stickers.SingleOrDefault(
                        s => s.Id == stickerId)).Where(sticker => sticker != null).ToList();

            var stickers = new List<Sticker>();
            foreach (var stickerData in stickerDatas)
            {
                stickers.Add(new Sticker(stickerData));
            }

            return stickers;
        }
    }

    public class PremiumStickerPack : StickersPack
    {
        /// <summary>
        /// Packs opened since the last forced or duplicate golden or rare pick; Open increments
        /// them, and they drive the guaranteed drops. They live in this instance only.
        /// </summary>
        private int _numberOfOpenedPacksSinceGettingGoldenSticker;
        private int _numberOfOpenedPacksSinceGettingRareSticker;
        /// <summary>
        /// Updated only inside GetRandomGoldenSticker and GetRandomRareSticker, so Open checks the
        /// value from the last pick; both start false. The count compares owned stickers of the
        /// type, randomizable or not, with the configured stickers of that type.
        /// </summary>
        private bool _isAllGoldenStickersAcquired;
        private bool _isAllRareStickersAcquired;

        public PremiumStickerPack()
        {
            Data = new PremiumStickerPackData();
        }

        [JsonIgnore]
        [Dependency]
        public AlbumState AlbumState { get; set; }

        /// <summary>
        /// With isUnicRequired and golden stickers still missing, picks among randomizable golden
        /// stickers not yet owned. Otherwise, or if that list is empty, it picks among all
        /// randomizable golden stickers. The golden counter resets only when the picked sticker is
        /// already owned.
        /// </summary>
        private StickerData GetRandomGoldenSticker(bool isUnicRequired = false)
        {
            _isAllGoldenStickersAcquired = AlbumState.Data.AllStickers.Count(s => s.Data.StickerType == DormeNo.StickerTypes.Golden) == (AlbumSettings.Stickers.Count(s => s.StickerType == DormeNo.StickerTypes.Golden));

            StickerData[] goldenStickers;
            if (isUnicRequired && !_isAllGoldenStickersAcquired)
            {
                goldenStickers = AlbumSettings.Stickers.Where(
                sticker => sticker.IsRandomizable && sticker.StickerType == DormeNo.StickerTypes.Golden && !AlbumState.Data.AllStickers.Any(s => s.Data.Id == sticker.Id)).ToArray();
            }
            else
            {
                goldenStickers = AlbumSettings.Stickers.Where(
                sticker => sticker.IsRandomizable && sticker.StickerType == DormeNo.StickerTypes.Golden).ToArray();
            }

            if (goldenStickers.Length == 0)
            {
                goldenStickers = AlbumSettings.Stickers.Where(
                sticker => sticker.IsRandomizable && sticker.StickerType == DormeNo.StickerTypes.Golden).ToArray();
            }

            var resSticker = goldenStickers[UnityEngine.Random.Range(0, goldenStickers.Length)];

            if (AlbumState.Data.AllStickers.Any(s => s.Data.Id == resSticker.Id))
            {
                _numberOfOpenedPacksSinceGettingGoldenSticker = 0;
            }

            return resSticker;
        }

        /// <summary>
        /// Works the same way as the golden picker, but for rare stickers and the rare counter.
        /// </summary>
        private StickerData GetRandomRareSticker(bool isUnicRequired = false)
        {
            _isAllRareStickersAcquired = AlbumState.Data.AllStickers.Count(s => s.Data.StickerType == DormeNo.StickerTypes.Rare) == (AlbumSettings.Stickers.Count(s => s.StickerType == DormeNo.StickerTypes.Rare));

            StickerData[] rareStickers;
            if (isUnicRequired && !_isAllRareStickersAcquired)
            {
                rareStickers = AlbumSettings.Stickers.Where(
                sticker => sticker.IsRandomizable && sticker.StickerType == DormeNo.StickerTypes.Rare && !AlbumState.Data.AllStickers.Any(s => s.Data.Id == sticker.Id)).ToArray();
            }
            else
            {
                rareStickers = AlbumSettings.Stickers.Where(
                sticker => sticker.IsRandomizable && sticker.StickerType == DormeNo.StickerTypes.Rare).ToArray();
            }

            if (rareStickers.Length == 0)
            {
                rareStickers = AlbumSettings.Stickers.Where(
                sticker => sticker.IsRandomizable && sticker.StickerType == DormeNo.StickerTypes.Rare).ToArray();
            }

            var resSticker = rareStickers[UnityEngine.Random.Range(0, rareStickers.Length)];

            if (AlbumState.Data.AllStickers.Any(s => s.Data.Id == resSticker.Id))
            {
                _numberOfOpenedPacksSinceGettingRareSticker = 0;
            }

            return resSticker;
        }

        /// <summary>
        /// Unique mode excludes owned simple stickers. It falls back to all simple ones when every
        /// one is owned, so a duplicate is still possible.
        /// </summary>
        private StickerData GetRandomSticker(bool isUnicRequired = false)
        {
            StickerData[] simpleStickers;
            if (isUnicRequired)
            {
                simpleStickers = AlbumSettings.Stickers.Where(
                sticker => sticker.IsRandomizable && sticker.StickerType == DormeNo.StickerTypes.Simple && !AlbumState.Data.AllStickers.Any(s => s.Data.Id == sticker.Id)).ToArray();
            }
            else
            {
                simpleStickers = AlbumSettings.Stickers.Where(
                sticker => sticker.IsRandomizable && sticker.StickerType == DormeNo.StickerTypes.Simple).ToArray();
            }

            if (simpleStickers.Length == 0)
            {
                simpleStickers = AlbumSettings.Stickers.Where(
                sticker => sticker.IsRandomizable && sticker.StickerType == DormeNo.StickerTypes.Simple).ToArray();
            }

            return simpleStickers[UnityEngine.Random.Range(0, simpleStickers.Length)];
        }

        /// <summary>
        /// Both counters go up first. A golden pick happens on a 3% roll, or is forced once more
        /// than 5 packs have passed without a reset, as long as the golden flag is false. Otherwise
        /// a rare pick happens on a 15% roll while rares are missing, or is forced when the rare
        /// counter is above 1. In that second case the flag is not checked. Every branch returns
        /// three stickers, and the last slot always asks for an unowned simple sticker.
        /// </summary>
        public override List<Sticker> Open()
        {
            _numberOfOpenedPacksSinceGettingGoldenSticker++;
            _numberOfOpenedPacksSinceGettingRareSticker++;
            var result = new List<Sticker>();
            var stickers = AlbumSettings.Stickers.Where(sticker => sticker.IsRandomizable).ToArray();

            var chance = UnityEngine.Random.Range(0.0f, 1.0f);
            if (chance <= 0.03f && !_isAllGoldenStickersAcquired)
            {
                // Uniqueness is requested only after more than 2 packs since the counter last
                // reset. This branch leaves the counter as is, unless the picked sticker is
                // already owned.
                var goldenSticker = GetRandomGoldenSticker(_numberOfOpenedPacksSinceGettingGoldenSticker > 2 ? true : false);

                result.Add(new Sticker(goldenSticker));
                result.Add(new Sticker(GetRandomSticker()));
                result.Add(new Sticker(GetRandomSticker(true)));
            }
            else if (_numberOfOpenedPacksSinceGettingGoldenSticker > 5 && !_isAllGoldenStickersAcquired)
            {
                _numberOfOpenedPacksSinceGettingGoldenSticker = 0;
                result.Add(new Sticker(GetRandomGoldenSticker(true)));
                result.Add(new Sticker(GetRandomSticker()));
                result.Add(new Sticker(GetRandomSticker(true)));
            }
            else
            {
                chance = UnityEngine.Random.Range(0.0f, 1.0f);
                if (chance <= 0.15f && !_isAllRareStickersAcquired)
                {
                    _numberOfOpenedPacksSinceGettingRareSticker = 0;
                    result.Add(new Sticker(GetRandomRareSticker(true)));
                    result.Add(new Sticker(GetRandomSticker()));
                    result.Add(new Sticker(GetRandomSticker(true)));
                }
                else if (_numberOfOpenedPacksSinceGettingRareSticker > 1)
                {
                    // Example: two packs in a row without a rare sticker bring the counter to 2,
                    // so the second pack forces an unowned rare sticker.
                    _numberOfOpenedPacksSinceGettingRareSticker = 0;
                    result.Add(new Sticker(GetRandomRareSticker(true)));
                    result.Add(new Sticker(GetRandomSticker()));
                    result.Add(new Sticker(GetRandomSticker(true)));
                }
                else
                {
                    result.Add(new Sticker(GetRandomSticker()));
                    result.Add(new Sticker(GetRandomSticker()));
                    result.Add(new Sticker(GetRandomSticker(true)));
                }
            }

            return result;
        }
    }
}
