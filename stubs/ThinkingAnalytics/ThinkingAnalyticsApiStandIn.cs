// Stand-in for the ThinkingAnalytics SDK's ThinkingAnalyticsAPI (the SDK is not available here); see README. The
// event classes and IDynamicSuperProperties live in src/ThinkingAnalytics and src/GardaTia. Nothing is sent: events
// and user properties are kept in memory (Events, UserProperties) and each event is written to the log.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace ThinkingAnalytics
{
    public static class ThinkingAnalyticsAPI
    {
        public static readonly List<ThinkingAnalyticsEvent> Events = new List<ThinkingAnalyticsEvent>();
        public static readonly Dictionary<string, object> UserProperties = new Dictionary<string, object>();
        public static readonly Dictionary<string, object> SuperProperties = new Dictionary<string, object>();
        static IDynamicSuperProperties dynamicSuperProperties;

        static ThinkingAnalyticsAPI()
        {
            Engine.Resetting += () =>
            {
                Events.Clear();
                UserProperties.Clear();
                SuperProperties.Clear();
                dynamicSuperProperties = null;
            };
        }

        public static void StartThinkingAnalytics()
        {
            Debug.Log("ThinkingAnalytics started");
        }

        public static void SetDynamicSuperProperties(IDynamicSuperProperties dynamicSuperProperties)
        {
            ThinkingAnalyticsAPI.dynamicSuperProperties = dynamicSuperProperties;
        }

        public static void SetSuperProperties(Dictionary<string, object> properties)
        {
            foreach (var pair in properties)
            {
                SuperProperties[pair.Key] = pair.Value;
            }
        }

        // Super properties, then the dynamic ones, then the event's own.
        public static void Track(string eventName, Dictionary<string, object> properties)
        {
            var all = new Dictionary<string, object>(SuperProperties);
            foreach (var source in new[] { dynamicSuperProperties?.GetDynamicSuperProperties(), properties })
            {
                if (source != null)
                {
                    foreach (var pair in source)
                    {
                        all[pair.Key] = pair.Value;
                    }
                }
            }
            Events.Add(new ThinkingAnalyticsEvent(eventName, all) { EventTime = DateTime.Now });
            Debug.Log("ThinkingAnalytics track " + eventName + " " + JsonConvert.SerializeObject(all));
        }

        // Nothing is queued for sending, so there is nothing to flush.
        public static void Flush() { }

        public static void UserSetOnce(Dictionary<string, object> properties)
        {
            foreach (var pair in properties)
            {
                if (!UserProperties.ContainsKey(pair.Key))
                {
                    UserProperties[pair.Key] = pair.Value;
                }
            }
        }

        public static void UserSet(Dictionary<string, object> properties)
        {
            foreach (var pair in properties)
            {
                UserProperties[pair.Key] = pair.Value;
            }
        }

        public static void UserAdd(Dictionary<string, object> properties)
        {
            foreach (var pair in properties)
            {
                UserProperties.TryGetValue(pair.Key, out object old);
                UserProperties[pair.Key] = Convert.ToDouble(old) + Convert.ToDouble(pair.Value);
            }
        }
    }
}
