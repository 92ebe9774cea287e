/*
 * Vehicle record from the server; Codigo is left out of JSON and set to a new GUID, and SerialAvl
 * starts as "0".
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Newtonsoft.Json;
using System;

namespace Dalnolia.Mobile.Configuracao
{
    public class VeiculoResult : BaseVeiculo, IVeiculo
    {
        [JsonIgnore]
        public override string Codigo { get => base.Codigo; set => base.Codigo = value; }

        public VeiculoResult ()
        {
            this.SerialAvl = "0";
            this.Codigo = Guid.NewGuid ().ToString ();
        }
    }
}
