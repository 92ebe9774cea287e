/*
 * Carries one apontamento in request form, with the same values as Apontamento except for three
 * changes: Id and StatusApontamento are absent, DataHora is a string, and the field values travel
 * as CampoApontamentoRequest items in ListaCampos instead of through a backlink.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Apontamento
{
    public class ApontamentoRequest : BaseWrapper
    {
        public string CabecalhoPacote { get; set; }

        public int IdPacote { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public long? Hodometro { get; set; }

        public long? Horimetro { get; set; }

        /// <summary>
        /// Plain string form of the date; this class fixes no format for it.
        /// </summary>
        public string DataHora { get; set; }

        public string NumeroSerieAVL { get; set; }

        public string NumeroSerieMobile { get; set; }

        public string VersaoArvore { get; set; }

        public int Crc { get; set; }

        public string CodigoCliente { get; set; }

        public string Sessao { get; set; }

        public int? ConsumoAbsoluto { get; set; }

        public string IdFuncao { get; set; }

        public string IdCampo { get; set; }

        public long DataLong { get; set; }

        public IEnumerable<CampoApontamentoRequest> ListaCampos { get; set; }

    }
}
