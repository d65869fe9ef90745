// Plain stand-ins for the Unity services the scripts call (not the services): Monetization plays no
// ad and reports a result, Analytics logs its events, Remote Settings reads remote-settings.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Monetization
{
    public enum ShowResult { Finished, Skipped, Failed }

    public delegate void ShowAdFinishCallback(ShowResult finishState);

    public class PlacementContent
    {
        public string placementId { get; internal set; }
    }

    public class ShowAdPlacementContent : PlacementContent
    {
        /// <summary>What the next ad reports; set by a test or the host's ad command, then back to Finished.</summary>
        public static ShowResult nextResult = ShowResult.Finished;

        public void Show(ShowAdFinishCallback finishCallback)
        {
            ShowResult result = nextResult;
            nextResult = ShowResult.Finished;
            Debug.Log("Ad " + placementId + ": " + result);
            finishCallback?.Invoke(result);
        }
    }

    public static class Monetization
    {
        static bool initialized;

        public static void Initialize(string gameId, bool testMode) { initialized = true; }

        /// <summary>Null until Initialize has run.</summary>
        public static PlacementContent GetPlacementContent(string placementId)
        {
            return initialized ? new ShowAdPlacementContent { placementId = placementId } : null;
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class AnalyticsEvent
    {
        static void Send(string name, int levelIndex, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? "" : " {" + string.Join(", ", eventData.Select(p => p.Key + ": " + p.Value)) + "}";
            Debug.Log("Analytics " + name + " " + levelIndex + data);
        }

        public static void LevelStart(int levelIndex, IDictionary<string, object> eventData = null) { Send("LevelStart", levelIndex, eventData); }
        public static void LevelComplete(int levelIndex, IDictionary<string, object> eventData = null) { Send("LevelComplete", levelIndex, eventData); }
        public static void LevelFail(int levelIndex, IDictionary<string, object> eventData = null) { Send("LevelFail", levelIndex, eventData); }
        public static void LevelSkip(int levelIndex, IDictionary<string, object> eventData = null) { Send("LevelSkip", levelIndex, eventData); }
    }
}

namespace UnityEngine
{
    /// <summary>Values from remote-settings.json in the working folder, if present; Completed is
    /// raised once after a scene's first frame.</summary>
    public static class RemoteSettings
    {
        static JObject values = new JObject();

        public static event Action<bool, bool, int> Completed;

        internal static void RaiseCompleted()
        {
            string file = Path.Combine(Environment.CurrentDirectory, "remote-settings.json");
            bool found = File.Exists(file);
            values = found ? JObject.Parse(File.ReadAllText(file)) : new JObject();
            Completed?.Invoke(found, found, found ? 200 : 0);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out JToken v) ? v.Value<int>() : defaultValue;
        }
    }
}
