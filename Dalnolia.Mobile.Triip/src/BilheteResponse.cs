/*
 * Plain data shape for a ticket that mirrors Bilhete's fields. It differs in a few types: Codigo
 * is an int, DataEmissao is a DateTime, and the fare, discount and reason values are not nullable.
 */
using System;
using Newtonsoft.Json;

namespace Dalnolia.Mobile.Triip
{
    public class BilheteResponse
    {
       
        public int Codigo { get; set; }

        public int IdentificadorBilhete { get; set; }

        public string NumBilheteEmbarque { get; set; }

        public DateTime DataEmissao { get; set; }

        public string NumSerie { get; set; }

        public string HoraEmissao { get; set; }

        public string Linha { get; set; }

        public Int32? Origem { get; set; }

        public Int32? Destino { get; set; }

        /// <summary>
        /// Tarifa, PerDesconto, ValorTotal and MotivoDesconto cannot be null here, so an unset
        /// value reads as 0, while Bilhete keeps them nullable.
        /// </summary>
        public double Tarifa { get; set; }

        public double PerDesconto { get; set; }

        public double ValorTotal { get; set; }

        public int MotivoDesconto { get; set; }

        public string Poltrona { get; set; }

        public string NomePassageiro { get; set; }

        public string DocPassageiro { get; set; }

        public string CpfPassageiro { get; set; }

        public string CelularPassageiro { get; set; }

    }
}
