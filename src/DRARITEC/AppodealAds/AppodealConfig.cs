using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Newtonsoft.Json;

namespace DRARITEC.AppodealAds
{
    public class AppodealConfig
    {
        public event Action ConfigLoaded;
        private const string InterstitialIntervalKey = "appodeal.interstitial_interval";
        private const string VideoIntervalKey = "appodeal.video_interval";
        private const string ShowFirstTimeKey = "appodeal.show_first_time";

        private const string FileName = "appodeal_config_v2.json";
        private const string Root = "http://cdn.adconfig.example";
        private readonly string[] Templates = {"{0}/{2}/{4}/{3}", "{0}/{2}/{3}", "{0}/{1}/{3}", "{0}/{3}"};

        public AppodealConfig()
        {
            ShowInterstitial = false;
            ShowVideo = false;
            ShowFirstTime = false;
            LoadConfig();
        }

        public TimeSpan InterstitialInterval { get; private set; }

        public TimeSpan VideoInterval { get; private set; }

        public bool ShowInterstitial { get; private set; }

        public bool ShowVideo { get; private set; }

        public bool ShowFirstTime { get; private set; }

        public IEnumerator UpdateConfig()
        {
            while (Application.internetReachability == NetworkReachability.NotReachable)
            {
                yield return new WaitForSeconds(60);
            }

            for (var i = 0; i < Templates.Length; i++)
            {
                var url = string.Format(Templates[i], Root, Application.productName.ToLower(), Application.bundleIdentifier, FileName, GetPlatform());
                Debug.Log("Getting banner config from url: " + url);
                var wwwJson = new WWW(url);
                yield return wwwJson;

                if (!string.IsNullOrEmpty(wwwJson.error))
                {
                    Debug.LogWarning("Can't get banner config: " + wwwJson.error);
                    continue;
                }

                Debug.Log("Config downloaded: " + wwwJson.text);

                var showFirstTime = false;
                int showVideoInterval, showInterstitialInterval;

                try
                {
                    var json = JsonConvert.DeserializeObject<Dictionary<string, object>>(wwwJson.text);
                    showVideoInterval = int.Parse(json["show_video_interval"].ToString());
                    showInterstitialInterval = int.Parse(json["show_interstitial_interval"].ToString());
                    showFirstTime = json.ContainsKey("show_first") && json["show_first"].ToString().ToLower() == "true";
                }
                catch (Exception ex)
                {
                    Debug.LogWarning("Can't parse config: " + ex);
                    continue;
                }

                Debug.Log("Video interval: " + showVideoInterval + " minutes");
                Debug.Log("Interstitial interval: " + showInterstitialInterval + " minutes");
                Debug.Log("Show first time: " + showFirstTime);

                SetProperties(showInterstitialInterval, showVideoInterval);
                ShowFirstTime = showFirstTime;

                SaveConfig();

                if (ConfigLoaded != null)
                {
                    ConfigLoaded();
                }
                break;
            }
        }

        private void SetProperties(int showInterstitialInterval, int showVideoInterval)
        {
            ShowInterstitial = showInterstitialInterval >= 0;
            if (ShowInterstitial)
            {
                InterstitialInterval = TimeSpan.FromMinutes(showInterstitialInterval);
            }
            else
            {
                InterstitialInterval = TimeSpan.FromDays(365);
            }

            ShowVideo = showVideoInterval >= 0;
            if (ShowVideo)
            {
                VideoInterval = TimeSpan.FromMinutes(showVideoInterval);
            }
            else
            {
                VideoInterval = TimeSpan.FromDays(365);
            }
        }

        private void LoadConfig()
        {
            var interstitialInterval = PlayerPrefs.GetInt(InterstitialIntervalKey, -1);
            var videoInterval = PlayerPrefs.GetInt(VideoIntervalKey, -1);
            SetProperties(interstitialInterval, videoInterval);
            ShowFirstTime = PlayerPrefs.GetInt(ShowFirstTimeKey, 0) == 1;
        }

        private void SaveConfig()
        {
            if (ShowInterstitial)
            {
                PlayerPrefs.SetInt(InterstitialIntervalKey, (int) InterstitialInterval.TotalMinutes);
            }
            else
            {
                PlayerPrefs.SetInt(InterstitialIntervalKey, -1);
            }

            if (ShowVideo)
            {
                PlayerPrefs.SetInt(VideoIntervalKey, (int) VideoInterval.TotalMinutes);
            }
            else
            {
                PlayerPrefs.SetInt(VideoIntervalKey, -1);
            }

            PlayerPrefs.SetInt(ShowFirstTimeKey, ShowFirstTime ? 1 : 0);
            PlayerPrefs.Save();
        }

        private static string GetPlatform()
        {
#if UNITY_IOS
            return "ios";
#else
            return "android";
#endif
        }
    }
}
