/*
 * Gets a client-credentials access token from the identity server and caches it in local storage
 * until it nears expiry. GetAccessTokenAsync first reads the stored JSON through
 * GetLocalTokenResponse. Only when that token is missing or expired does it post the form-encoded
 * token request, check the reply, and store the new response under a fixed key. The storage
 * service is resolved from the IoC container in the constructor, so it must be registered before
 * this class is built.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.IoC;

namespace Dalnolia.Mobile.Triip
{
    public class IdentityServerService
    {
        private readonly ILocalStorageService _localStorageService;
        private readonly string _baseAddress;
        private string TokenResponseKey => "token_response_key";

        public IdentityServerService(string baseAddress)
        {
            _localStorageService = IoCContainer.Instance.Resolve<ILocalStorageService>();
            _baseAddress = baseAddress;
        }

        public async Task<string> GetAccessTokenAsync()
        {
            var tokenResponse = GetLocalTokenResponse();
            // A missing entry gives null here, and this check sends both null and expired tokens
            // on to a new request.
            if (tokenResponse?.IsValid == true)
            {
                return tokenResponse.AccessToken;
            }

            using (var client = new HttpClient())
            using (var request = new HttpRequestMessage(HttpMethod.Post, "/api/autenticador/connect/token"))
            {
                client.BaseAddress = new System.Uri(_baseAddress);

                request.Content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                        new KeyValuePair<string, string>("grant_type","client_credentials"),
                        new KeyValuePair<string, string>("scope","dalnolia.trip.mobile.full_access"),
                        new KeyValuePair<string, string>("client_id","YOUR_CLIENT_ID"),
                        new KeyValuePair<string, string>("client_secret","YOUR_CLIENT_SECRET")
                    });

                // A non-success status or a response without an access token throws
                // HttpRequestException, and nothing is cached.
                var response = await client.SendAsync(request);
                response.EnsureSuccessStatusCode();
                var responseStr = await response.Content.ReadAsStringAsync();
                // Unless the reply has a CreateDate field, the new object keeps its initializer
                // value of DateTime.Now, so the expiry clock starts when the reply is received.
                tokenResponse = JsonConvert.DeserializeObject<TokenResponse>(responseStr);
                if (string.IsNullOrEmpty(tokenResponse?.AccessToken))
                {
                    throw new HttpRequestException("The token response did not contain an access token.");
                }
                // The whole response is stored, CreateDate included, so later calls can judge
                // expiry without a request.
                _localStorageService[TokenResponseKey] = JsonConvert.SerializeObject(tokenResponse);
                return tokenResponse.AccessToken;
            }
        }

        private TokenResponse GetLocalTokenResponse()
        {
            var serializeTokenResponse = _localStorageService[TokenResponseKey];

            if (!string.IsNullOrEmpty(serializeTokenResponse))
            {
                return JsonConvert.DeserializeObject<TokenResponse>(serializeTokenResponse);
            }

            return null;
        }
    }
}
