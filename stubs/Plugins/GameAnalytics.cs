// Stands in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): the events and custom dimensions that
// AnalyticsManager hands it, and the remote configs that CheckVersion reads.
// Nothing is sent anywhere: each event is kept in Events and logged. Remote configs are read from the JSON object
// file named by env GAMEANALYTICS_REMOTE_CONFIGS; without it they are not ready.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType { Undefined = 0, Source = 1, Sink = 2 }

    public enum GAProgressionStatus { Undefined = 0, Start = 1, Complete = 2, Fail = 3 }

    public static class GameAnalytics
    {
        public static readonly List<string> Events = new List<string>();

        public static void NewDesignEvent(string eventName, float eventValue = 0)
        {
            Record("Design " + eventName + " " + eventValue);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Record("Resource " + flowType + " " + currency + " " + amount + " " + itemType + " " + itemId);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02 = null)
        {
            Record("Progression " + progressionStatus + " " + progression01 + (progression02 == null ? "" : ":" + progression02));
        }

        public static void SetCustomDimension01(string customDimension)
        {
            Record("CustomDimension01 " + customDimension);
        }

        public static void SetCustomDimension02(string customDimension)
        {
            Record("CustomDimension02 " + customDimension);
        }

        public static bool IsRemoteConfigsReady()
        {
            return RemoteConfigs() != null;
        }

        public static string GetRemoteConfigsValueAsString(string key, string defaultValue = null)
        {
            var configs = RemoteConfigs();
            return configs != null && configs.TryGetValue(key, out var value) ? value : defaultValue;
        }

        static Dictionary<string, string> RemoteConfigs()
        {
            string path = Environment.GetEnvironmentVariable("GAMEANALYTICS_REMOTE_CONFIGS");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            var configs = new Dictionary<string, string>();
            using (var document = JsonDocument.Parse(File.ReadAllText(path)))
            {
                foreach (var property in document.RootElement.EnumerateObject())
                {
                    configs[property.Name] = property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.GetRawText();
                }
            }
            return configs;
        }

        static void Record(string gaEvent)
        {
            Events.Add(gaEvent);
            Debug.Log("GameAnalytics " + gaEvent);
        }
    }
}
