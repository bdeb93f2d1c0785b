/*
 * Holds a tracking id fixed at construction, plus a string map of extra info that starts empty for
 * callers to fill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public sealed class YandexAppMetricaPreloadInfo
{
    public YandexAppMetricaPreloadInfo(string trackingId)
    {
        TrackingId = trackingId;
        AdditionalInfo = new Dictionary<string, string>();
    }

    public string TrackingId { get; private set; }

    public Dictionary<string, string> AdditionalInfo { get; private set; }
}
