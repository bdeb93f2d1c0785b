/*
 * Fetches display-frequency limits from the frequence endpoint and turns the JSON into a settings
 * object passed to a callback. A static flag guards the download coroutine, so overlapping calls
 * return at once. The callback runs only when the request succeeds and parsing returns an object.
 */
using System;
using QuaroLor;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace

namespace QuaroLor
{
	internal class FrequencySettings
	{
		/// <summary>
		/// Shared by all callers. A call that starts while the flag is set ends at once and never
		/// invokes its callback.
		/// </summary>
		private static bool _updateInProgress;

		public bool Enabled { get; private set; }
		public int IntervalBetweenBanners { get; private set; }
		public int MaxBannersPerSession { get; private set; }
		public int IntervalBetweenVideos { get; private set; }
		public int MaxVideosPerSession { get; private set; }
		public int IntervalBetweenExternals { get; private set; }
		public int MaxExternalsPerSession { get; private set; }

	    public static IEnumerator DownloadBannerFrequency(Action<FrequencySettings> callback)
        {
			if (!_updateInProgress)
			{
				_updateInProgress = true;

				// Waits in 30-second steps while offline; the in-progress flag stays set for the
				// whole wait.
				while (Application.internetReachability == NetworkReachability.NotReachable)
				{
					Debug.Log("Internet is not reachable");
					yield return new WaitForSeconds(30.0f);
				}

				var url = BannerRequestBuilder.GetFrequenceUrl();
				Debug.Log("[Banner] Trying to get banner frequency from: " + url);

				var request = new WWW(url);
				yield return request;

				// On an error the callback is skipped and only a warning is logged; the flag is
				// still cleared below.
				if (!string.IsNullOrEmpty(request.error))
				{
					Debug.LogWarning("[Banner] Can't get banner frequency: " + request.error + ". Responce: " + request.text);
				}
				else
				{
					Debug.Log("[Banner] Got responce: " + request.text);
					FrequencySettings frequencySettings = null;
					try
					{
						frequencySettings = ParseFrequencySettings(request.text);
					}
					catch (Exception e)
					{
						Debug.LogWarning("[Banner] Can't parse frequence request: " + e.Message);
					}
					if (frequencySettings != null)
					{
						callback(frequencySettings);
					}
				}

				_updateInProgress = false;
			}
		}

		public override string ToString()
		{
			var sb = new StringBuilder();

			sb.AppendLine("Status: " + Enabled);
			sb.AppendLine("Interval between banners: " + IntervalBetweenBanners);
			sb.AppendLine("Max banners per session: " + MaxBannersPerSession);
			sb.AppendLine("Interval between videos: " + IntervalBetweenVideos);
			sb.AppendLine("Max videos per session: " + MaxVideosPerSession);
			sb.AppendLine("Interval between external banners: " + IntervalBetweenExternals);
			sb.AppendLine("Max external banners per session: " + MaxExternalsPerSession);

			return sb.ToString();
		}

		/// <summary>
		/// A missing key does not fail the parse. The KeyNotFoundException is caught after the
		/// earlier properties are set, so a response without frequence_video_time keeps Enabled and
		/// the banner values and leaves the rest at 0. A value Convert cannot handle throws out to
		/// the caller's catch.
		/// </summary>
		private static FrequencySettings ParseFrequencySettings(string json)
		{
			var jsonData = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);

			var frequency = new FrequencySettings();
			try
			{
				frequency.Enabled = Convert.ToBoolean(jsonData["status"]);
				frequency.IntervalBetweenBanners = Convert.ToInt32(jsonData["frequence_banner_time"]);
				frequency.MaxBannersPerSession = Convert.ToInt32(jsonData["frequence_banner_session"]);
				frequency.IntervalBetweenVideos = Convert.ToInt32(jsonData["frequence_video_time"]);
				frequency.MaxVideosPerSession = Convert.ToInt32(jsonData["frequence_video_session"]);
				frequency.IntervalBetweenExternals = Convert.ToInt32(jsonData["frequence_other_time"]);
				frequency.MaxExternalsPerSession = Convert.ToInt32(jsonData["frequence_other_session"]);
			}
			catch (KeyNotFoundException)
			{
				Debug.LogError("[Banner] Can't parse frequence request! Key not found.");
			}

			return frequency;
		}
	}
}
