// Stand-in for UnityEngine.Analytics.Analytics (Unity Analytics): events are printed, not sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Analytics
{
    /// <summary>
    /// Sends custom events; the stand-in prints each as "[analytics] name {k=v, ...}".
    /// </summary>
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            StringBuilder text = new StringBuilder("[analytics] ").Append(customEventName).Append(" {");
            if (eventData != null)
            {
                bool first = true;
                foreach (KeyValuePair<string, object> item in eventData)
                {
                    text.Append(first ? "" : ", ").Append(item.Key).Append('=')
                        .Append(Convert.ToString(item.Value, CultureInfo.InvariantCulture));
                    first = false;
                }
            }
            Console.WriteLine(text.Append('}').ToString());
            return AnalyticsResult.Ok;
        }
    }
}
