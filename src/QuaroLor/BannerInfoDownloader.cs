/*
 * Runs as a Unity coroutine that waits for network access, requests the banner list and parses one
 * JSON response into banner entries and campaigns. The results go to the given BannerStorage
 * through PutBannerMetadata, which then starts the asset downloads. A failed request ends the
 * coroutine without touching the storage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace QuaroLor
{
    internal static class BannerInfoDownloader
    {
        /// <summary>
        /// Polls every 30 seconds while the device reports no network, so the coroutine stays
        /// suspended and sends nothing while offline.
        /// </summary>
        public static IEnumerator DownloadBannerInfo(BannerStorage storage)
        {
            //Make sure, that we have internet connection
            while (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.Log("[Banner] Internet is not reachable");
                yield return new WaitForSeconds(30.0f);
            }

            //Send request
            string url = BannerRequestBuilder.GetBannersUrl();
            Debug.Log("[Banner] Getting banners info from url: " + url);

            var bannersRequest = new WWW(url);
            // Yielding the WWW object resumes the coroutine only after the request has finished or
            // failed.
            yield return bannersRequest;

            // On a transport error the coroutine stops here, so the storage keeps whatever
            // metadata it already had.
            if (!string.IsNullOrEmpty(bannersRequest.error))
            {
                Debug.LogWarning("Can't get banner data: " + bannersRequest.error + " from url: " + bannersRequest.url);
                yield break;
            }

            //Convert response to BannerInfo
            Debug.Log("[Banner] Banner data downloaded: " + bannersRequest.text);
            // Each parser deserializes the full response text into BannersObject on its own.
            // Banners come from the values of its Banners dictionary, with the keys dropped, and
            // campaigns come from its Campaigns array.
            var banners = ParseBannerInfos(bannersRequest.text);
            var campaigns = ParseCampaignInfos(bannersRequest.text);
            var campaignStorage = new CampaignStorage(campaigns);
            storage.PutBannerMetadata(banners, campaignStorage);
        }

        /// <summary>
        /// Returns null, not an empty list, when deserialization throws. If Banners comes back
        /// null, the count log inside the try throws as well and lands in the same catch.
        /// </summary>
        private static IEnumerable<BannerInfo> ParseBannerInfos(string text)
        {
            var result = new List<BannerInfo>();

            BannersObject bannersObject;
            try
            {
                bannersObject = JsonConvert.DeserializeObject<BannersObject>(text);
                Debug.Log("[Banner] Received " + bannersObject.Banners.Count + " banners info");
            }
            catch (Exception e)
            {
                Debug.LogWarning("[Banner] Can't get banner info from json :" + e);
                return null;
            }

            foreach (var bannerPair in bannersObject.Banners)
            {
                try
                {
                    result.Add(bannerPair.Value);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("[Banner] Invalid banner item: " + e);
                }
            }

            return result;
        }

        /// <summary>
        /// Works the same way as ParseBannerInfos but reads the Campaigns array, and also returns
        /// null on a parse failure.
        /// </summary>
        private static IEnumerable<Campaign> ParseCampaignInfos(string text)
        {
            var result = new List<Campaign>();

            BannersObject bannersObject;
            try
            {
                bannersObject = JsonConvert.DeserializeObject<BannersObject>(text);
                Debug.Log("[Banner] Received " + bannersObject.Campaigns.Length + " campaign info");
            }
            catch (Exception e)
            {
                Debug.LogWarning("[Banner] Can't get campaign info from json :" + e);
                return null;
            }

            foreach (var campaignItem in bannersObject.Campaigns)
            {
                try
                {
                    result.Add(campaignItem);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("[Banner] Invalid campaign item: " + e);
                }
            }

            return result;
        }
    }
}
