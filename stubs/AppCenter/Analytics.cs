// Stands in for Microsoft.AppCenter.Analytics.Analytics: each event is written as one line to the program's log.
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            AppCenter.Log($"event {name}{AppCenter.Format(properties)}");
        }
    }
}
