/*
 * Request body sending the push token, serialized as "token_push".
 */
using Newtonsoft.Json;

namespace Dalnolia.Mobile.Configuracao
{
    public class TokenPushRequest
    {
        [JsonProperty("token_push")]
        public string TokenPush { get; set; }
    }
}
