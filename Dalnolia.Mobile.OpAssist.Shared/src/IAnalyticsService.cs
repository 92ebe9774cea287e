/*
 * Records errors and named events, each with optional string key/value parameters that default to
 * null.
 */
using System;
using System.Collections.Generic;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    public interface IAnalyticsService
    {
        void RegisterError(Exception ex, IDictionary<string, string> parameters = null);

        void RegisterEvent(string eventName, IDictionary<string, string> parameters = null);
    }
}
