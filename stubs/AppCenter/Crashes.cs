// Stands in for Microsoft.AppCenter.Crashes (Crashes, ErrorAttachmentLog): each handled error is written as one line to the program's log.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            var attached = attachments == null || attachments.Length == 0 ? "" : $" attachments={attachments.Length}";
            AppCenter.Log($"error {exception?.GetType().FullName}: {exception?.Message}{AppCenter.Format(properties)}{attached}");
        }
    }

    public class ErrorAttachmentLog
    {
    }
}
