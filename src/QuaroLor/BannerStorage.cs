/*
 * Holds the current banner metadata split into static and video banners, downloads their images
 * and videos into PictureCache, and picks the banner to show next. A pick first draws a campaign
 * priority at random, weighted by the priority values. It then keeps the banners whose campaign
 * has that priority and returns the fully cached one that was shown longest ago. Each Get method
 * stamps the pick with the current Unix time and saves every banner's timestamp to PlayerPrefs.
 * PutBannerMetadata reloads those timestamps, so the rotation carries over between runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using System.Collections;
using System;
using Newtonsoft.Json;

namespace QuaroLor
{
    internal class BannerStorage
    {
        /// <summary>
        /// PlayerPrefs key for a JSON object that maps each banner Id to its last show time in Unix
        /// seconds.
        /// </summary>
        private const string ShowCounterKey = "quarolor.show_counters";

        private IList<BannerInfo> _staticBanners = new List<BannerInfo>();
        private IList<BannerInfo> _videoBanners = new List<BannerInfo>();
        /// <summary>
        /// Starts empty so that selection works before any metadata arrives: with no banners there
        /// is nothing to pick, and every Find returns null.
        /// </summary>
        private CampaignStorage _campaignStorage = new CampaignStorage(new List<Campaign>());

        public void PutBannerMetadata(IEnumerable<BannerInfo> infos, CampaignStorage campaignStorage)
        {
            // A non-null VideoFilename is what makes a banner a video banner. The same infos
            // sequence is enumerated twice, once for each filter.
            _staticBanners = infos.Where((BannerInfo bi) => bi.VideoFilename == null).ToList();
            _videoBanners = infos.Where((BannerInfo bi) => bi.VideoFilename != null).ToList();
            _campaignStorage = campaignStorage;

            // Timestamps have to be restored after the lists are replaced, because they are
            // written onto the new BannerInfo objects.
            LoadTimestamps();
            // The downloads run one after another through callbacks, all hosted on the
            // QuaroLorMain instance: static images first, then the images of video banners, then
            // the video files.
            QuaroLorMain.Instance.StartCoroutine(DownloadPictures(_staticBanners, () =>
            {
                QuaroLorMain.Instance.StartCoroutine(DownloadPictures(_videoBanners, () =>
                {
                    QuaroLorMain.Instance.StartCoroutine(DownloadVideo(_videoBanners));
                }));
            }));
        }

        /// <summary>
        /// Follows the same flow as DownloadPictures but uses VideoUrl and VideoFilename. A banner
        /// is skipped if it has no video URL or its video is already cached, and a failed download
        /// just moves on to the next banner.
        /// </summary>
        private IEnumerator DownloadVideo(IEnumerable<BannerInfo> videos, Action finishedCallback = null)
        {
            foreach (var banner in videos)
            {
                if (string.IsNullOrEmpty(banner.VideoUrl))
                {
                    continue;
                }

                if (string.IsNullOrEmpty(banner.VideoUrl) ||
                    PictureCache.GetPathByFilename(banner.VideoFilename) != null)
                {
                    continue;
                }

                var url = BannerRequestBuilder.GetStaticUrl(banner.VideoUrl);
                var wwwVid = new WWW(url);
                yield return wwwVid;

                if (!string.IsNullOrEmpty(wwwVid.error))
                {
                    Debug.LogWarning("Can't download video: " + wwwVid.error);
                    continue;
                }

                if (wwwVid.bytes == null)
                {
                    Debug.LogWarning("Video was downloaded but is null");
                    continue;
                }

                //Wait while enumerator finish
                var enumerator = PictureCache.PutBytesWithFilename(banner.VideoFilename, wwwVid.bytes);
                // Steps the chunked cache write by hand and yields one frame per chunk, so the
                // next download starts only after this file has been renamed into place.
                while (enumerator.MoveNext())
                {
                    yield return null;
                }

                wwwVid.Dispose();
            }

            if (finishedCallback != null)
            {
                finishedCallback();
            }
        }
        
        /// <summary>
        /// Fetches each banner image that is not yet cached and stores it under ImageFilename.
        /// Banners with no ImageUrl are skipped, and errors are only logged, so one bad item never
        /// stops the loop. finishedCallback runs after the last banner whatever happened to each
        /// one.
        /// </summary>
        private IEnumerator DownloadPictures(IEnumerable<BannerInfo> banners, Action finishedCallback = null)
        {
            foreach (var banner in banners)
            {
                if (string.IsNullOrEmpty(banner.ImageUrl))
                {
                    continue;
                }

                if (PictureCache.GetPathByFilename(banner.ImageFilename) != null)
                {
                    continue;
                }

                var url = BannerRequestBuilder.GetStaticUrl(banner.ImageUrl);
                var wwwPic = new WWW(url);
                yield return wwwPic;

                if (!string.IsNullOrEmpty(wwwPic.error))
                {
                    Debug.LogWarning("[Banner] Can't download picture: " + wwwPic.error);
                    continue;
                }

                if (wwwPic.bytes == null)
                {
                    Debug.LogWarning("[Banner] Picture was downloaded but is null");
                    continue;
                }
                
                //Wait while enumerator finish
                var enumerator = PictureCache.PutBytesWithFilename(banner.ImageFilename, wwwPic.bytes);
                while (enumerator.MoveNext())
                {
                    yield return null;
                }

                wwwPic.Dispose();
            }

            if (finishedCallback != null)
            {
                finishedCallback();
            }
        }

        /// <summary>
        /// Stamping the pick with the current time and saving makes it the most recently shown, so
        /// the next call that draws the same priority prefers a different cached banner.
        /// </summary>
        public Banner GetBannerToShow()
        {
            var bannerInfo = FindMostRelevantBanner();

            if (bannerInfo == null)
            {
                return null;
            }
            
            bannerInfo.ShowTimestamp = DateTime.Now.ToUnixTimestamp();
            SaveTimestamps();

            return new Banner(bannerInfo);
        }

        public Banner GetVideoToShow()
        {
            var videoInfo = FindMostRelevantVideo();
           
            if (videoInfo == null)
            {
                return null;
            }
            
            videoInfo.ShowTimestamp = DateTime.Now.ToUnixTimestamp();
            SaveTimestamps();

            return new Banner(videoInfo);
        }

        public Banner GetVideoOrBannerToShow()
        {
            var selectedBanner = FindMostRelevantVideoOrBanner();
            
            if (selectedBanner == null)
            {
                return null;
            }
            
            selectedBanner.ShowTimestamp = DateTime.Now.ToUnixTimestamp();
            SaveTimestamps();

            return new Banner(selectedBanner);
        }

        /// <summary>
        /// Each call draws its own random priority, so the answer covers that draw only, not the
        /// banner a later Get call will pick.
        /// </summary>
        public bool HasVideoToShow()
        {
            var video = FindMostRelevantVideo();
            return video != null;
        }

        public bool HasBannerToShow()
        {
            var banner = FindMostRelevantBanner();
            return banner != null;
        }

        public bool HasVideoOrBannerToShow()
        {
            var videoOrBanner = FindMostRelevantVideoOrBanner();
            return videoOrBanner != null;
        }

        private BannerInfo FindMostRelevantVideoOrBanner()
        {
            // Union merges both lists into one pool, so video and static banners compete under a
            // single priority draw.
            var allstaticBanners = _staticBanners.Union(_videoBanners).ToList();
            var pickedPriority = PickRandomWeighedBannerPriority(allstaticBanners, _campaignStorage);
            var possibleBannersToShow = PossibleBannersToShow(allstaticBanners, pickedPriority);
            var minBanner = FindOldestLoadedBanner(possibleBannersToShow);

            return minBanner;
        }
        private BannerInfo FindMostRelevantBanner()
        {
            var pickedPriority = PickRandomWeighedBannerPriority(_staticBanners, _campaignStorage);
            var possibleBannersToShow = PossibleBannersToShow(_staticBanners, pickedPriority);
            var minBanner = FindOldestLoadedBanner(possibleBannersToShow);

            return minBanner;
        }

        private BannerInfo FindMostRelevantVideo()
        {
            var pickedPriority = PickRandomWeighedBannerPriority(_videoBanners, _campaignStorage);
            var possibleBannersToShow = PossibleBannersToShow(_videoBanners, pickedPriority);
            var minBanner = FindOldestLoadedBanner(possibleBannersToShow);

            return minBanner;
        }

        /// <summary>
        /// Keeps the banners whose CampaignId belongs to a campaign with exactly the drawn
        /// priority. A banner whose campaign is missing from the storage never matches.
        /// </summary>
        private List<BannerInfo> PossibleBannersToShow(IList<BannerInfo> banners, int pickedPriority)
        {
            var pickedCampaignsIds = _campaignStorage.Campaigns.Where(c => c.Priority == pickedPriority).Select(c => c.Id).ToList();
            var possibleBannersToShow = banners.Where(x => pickedCampaignsIds.Contains(x.CampaignId)).ToList();
            return possibleBannersToShow;
        }

        /// <summary>
        /// Weights each distinct priority by its own value. Example: priorities 1 and 3 sum to 4,
        /// and Random.Range(0, 4) yields 0 to 3. A draw of 0 is below 1, so 1 is picked. A draw of
        /// 2 is not below 1, drops to 1 after subtracting, and is below 3, so 3 is picked. The odds
        /// are 1/4 and 3/4. With no matching campaigns the list is empty, the loop never runs and
        /// the default 1 is returned. A priority of 0 can never be picked.
        /// </summary>
        private int PickRandomWeighedBannerPriority(IEnumerable<BannerInfo> staticBanners, CampaignStorage campaignStorage)
        {
            var pickedPriority = 1;

            var allBannersCampaignsIds = staticBanners.Select(bi => bi.CampaignId).ToList();
            // Because of Distinct, several campaigns that share a priority add its weight only
            // once.
            var bannersPriorities = campaignStorage.Campaigns.Where(c => allBannersCampaignsIds.Contains(c.Id)).Select(x => x.Priority).Distinct().ToList();

            var priorityRandomValue = UnityEngine.Random.Range(0, bannersPriorities.Sum());
            for (int i = 0; i < bannersPriorities.Count; i++)
            {
                if (priorityRandomValue < bannersPriorities[i])
                {
                    pickedPriority = bannersPriorities[i];
                    break;
                }

                priorityRandomValue -= bannersPriorities[i];
            }

            return pickedPriority;
        }

        /// <summary>
        /// Skips banners whose files are not all cached and returns the one with the smallest
        /// ShowTimestamp. On a tie the earlier banner in the list wins, and the result is null when
        /// no banner is cached.
        /// </summary>
        private BannerInfo FindOldestLoadedBanner(IEnumerable<BannerInfo> banners)
        {
            BannerInfo oldestBanner = null;

            foreach (var banner in banners)
            {
                if (BannerNotLoaded(banner))
                {
                    continue;
                }

                if (oldestBanner == null || banner.ShowTimestamp < oldestBanner.ShowTimestamp)
                {
                    oldestBanner = banner;
                }
            }
            return oldestBanner;
        }


        /// <summary>
        /// A video banner counts as loaded only when both its video and its image are cached; a
        /// static banner needs only its image.
        /// </summary>
        private bool BannerNotLoaded(BannerInfo bannerInfo)
        {
            if (bannerInfo.VideoFilename != null && PictureCache.GetPathByFilename(bannerInfo.VideoFilename) == null)
            {
                return true;
            }
            if (PictureCache.GetPathByFilename(bannerInfo.ImageFilename) == null)
            {
                return true;
            }
            return false;
        }

        private void SaveTimestamps()
        {
            SaveTimestamps(_staticBanners.Union(_videoBanners).ToList());
        }

        /// <summary>
        /// Builds the JSON by hand: ids are quoted and escaped by JsonConvert.ToString and
        /// timestamps are written as bare numbers, as in {"a1":123}. Only the banners held now are
        /// written, so ids from earlier metadata disappear from PlayerPrefs at the next save.
        /// </summary>
        private void SaveTimestamps(IList<BannerInfo> banners)
        {
            var storedCounter = new StringBuilder("{");
            
            for (int i = 0; i < banners.Count; i++)
            {
                if (i > 0)
                {
                    storedCounter.Append(",");
                }
                storedCounter.Append(JsonConvert.ToString(banners[i].Id)).Append(":").Append(banners[i].ShowTimestamp);
            }
            storedCounter.Append("}");

            PlayerPrefs.SetString(ShowCounterKey, storedCounter.ToString());
            PlayerPrefs.Save();
        }

        private void LoadTimestamps()
        {
            LoadTimestamps(_staticBanners);
            LoadTimestamps(_videoBanners);
        }

        /// <summary>
        /// Reads the stored object back with string values, which Json.NET also produces from the
        /// numeric tokens SaveTimestamps writes. An id with no entry keeps its current timestamp,
        /// and so does one whose value int.Parse rejects. PlayerPrefs is parsed once for each list.
        /// </summary>
        private void LoadTimestamps(IList<BannerInfo> banners)
        {
            var json = PlayerPrefs.GetString(ShowCounterKey);
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            var bannersTimestamps = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
            foreach (var banner in banners)
            {
                if (!bannersTimestamps.ContainsKey(banner.Id))
                {
                    continue;
                }
                

                try
                {
                    banner.ShowTimestamp = int.Parse(bannersTimestamps[banner.Id]);
                }
                catch (Exception)
                {
                    
                }
            }
        }
    }
}
