/*
 * Event data types for an analytics API. The base class holds the name, the properties, an
 * optional type, a time and an extra id. Each of the three subclasses fixes EventType in its
 * constructor and decides how ExtraId gets set.
 */
using System;
using System.Collections.Generic;

namespace ThinkingAnalytics
{
    public class ThinkingAnalyticsEvent
    {
        public ThinkingAnalyticsEvent(string eventName, Dictionary<string, object> properties)
        {
            EventName = eventName;
            Properties = properties;
        }

        /// <summary>
        /// Nullable, so a plain ThinkingAnalyticsEvent has no type until one is assigned; only the
        /// subclasses set it.
        /// </summary>
        public Type? EventType { get; set; }
        public string EventName { get; }
        public Dictionary<string, object> Properties { get; }
        /// <summary>
        /// If this is never assigned, it holds default(DateTime).
        /// </summary>
        public DateTime EventTime { get; set; }
        public string ExtraId { get; set; }

        public enum Type
        {
            FIRST,
            UPDATABLE,
            OVERWRITABLE,
        }
    }

    public class TDFirstEvent : ThinkingAnalyticsEvent
    {
        public TDFirstEvent(string eventName, Dictionary<string, object> properties) : base(eventName, properties)
        {
            EventType = Type.FIRST;
        }

        /// <summary>
        /// For first events, ExtraId stays null unless this is called. The updatable and
        /// overwritable events instead take their id in the constructor.
        /// </summary>
        public void SetFirstCheckId(string firstCheckId)
        {
            ExtraId = firstCheckId;
        }
    }

    public class TDUpdatableEvent : ThinkingAnalyticsEvent
    {
        public TDUpdatableEvent(string eventName, Dictionary<string, object> properties, string eventId) : base(eventName, properties)
        {
            EventType = Type.UPDATABLE;
            // The event id is stored in the shared ExtraId property rather than in a field of its
            // own.
            ExtraId = eventId;
        }
    }

    public class TDOverWritableEvent : ThinkingAnalyticsEvent
    {
        public TDOverWritableEvent(string eventName, Dictionary<string, object> properties, string eventId) : base(eventName, properties)
        {
            EventType = Type.OVERWRITABLE;
            ExtraId = eventId;
        }
    }
}
