// Stands in for Microsoft.AppCenter.AppCenter: Start writes one line naming the services to the program's log.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// Ignores appSecret, which the real AppCenter.Start needs to configure the SDK.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Log($"start {string.Join(", ", (services ?? new Type[0]).Select(s => s.Name))}");
        }

        internal static void Log(string line)
        {
            Console.Error.WriteLine("[AppCenter] " + line.Replace('\r', ' ').Replace('\n', ' '));
        }

        internal static string Format(IDictionary<string, string> properties) =>
            properties == null || properties.Count == 0
                ? ""
                : " {" + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}")) + "}";
    }
}
