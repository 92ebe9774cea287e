/*
 * Adapts the shared analytics interface to App Center: errors go to Crashes.TrackError and named
 * events to Analytics.TrackEvent, each passing the optional string parameters through unchanged.
 */
using System;
using System.Collections.Generic;
using Dalnolia.Mobile.OpAssist.Shared;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Dalnolia.Mobile.Bus
{
    public class AnalyticsService : IAnalyticsService
    {
        public void RegisterError(Exception ex, IDictionary<string, string> parameters = null)
        {
            Crashes.TrackError(ex, parameters);
        }

        public void RegisterEvent(string eventName, IDictionary<string, string> parameters = null)
        {
            Analytics.TrackEvent(eventName, parameters);
        }
    }
}
