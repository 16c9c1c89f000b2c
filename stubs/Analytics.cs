// Stand-in for the Unity Analytics service (UnityEngine.Analytics): it keeps each custom event and prints it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class AnalyticsEvent
    {
        public static List<(string name, IDictionary<string, object> data)> events = new List<(string, IDictionary<string, object>)>();

        public static void Custom(string customEventName, IDictionary<string, object> eventData)
        {
            events.Add((customEventName, eventData));
            Console.WriteLine("analytics " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
        }
    }
}
