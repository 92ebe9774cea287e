/*
 * Holds the token endpoint's JSON reply plus a local creation time, and reports whether the token
 * is still usable.
 */
using Newtonsoft.Json;
using System;

namespace Dalnolia.Mobile.Triip
{
    public class TokenResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// Twenty seconds are taken off as a margin. With expires_in 3600 and CreateDate 10:00:00,
        /// IsValid becomes false at 10:59:40.
        /// </summary>
        public bool IsValid => DateTime.Now < CreateDate.Add(new TimeSpan(0, 0, ExpiresIn - 20));
    }
}
