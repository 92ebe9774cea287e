/*
 * Request body for device registration; sends the company CNPJ as "cnpj".
 */
using Newtonsoft.Json;

namespace Dalnolia.Mobile.Configuracao
{
    public class DeviceRegisterRequest
    {
        [JsonProperty("cnpj")]
        public string CnpjEmpresa { get; set; }
    }
}
