/*
 * Driver record from the server; Codigo is left out of JSON and set to a new GUID in the
 * constructor.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Newtonsoft.Json;
using System;

namespace Dalnolia.Mobile.Configuracao
{
    public class MotoristaResult : MotoristaBase, IMotorista
    {
        [JsonIgnore]
        public override string Codigo { get => base.Codigo; set => base.Codigo = value; }


        public MotoristaResult ()
    
    {
            Codigo = Guid.NewGuid().ToString();

        }
    }
}
