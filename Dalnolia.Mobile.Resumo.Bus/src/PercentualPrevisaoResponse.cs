/*
 * Settable record with no behavior that groups a TabelaResponse of Previsoes under line, table and
 * journey id strings and under enlace codes.
 */
namespace Dalnolia.Mobile.Resumo.Bus
{
    public class PercentualPrevisaoResponse
    {
        public long Codigo { get; set; }
        public string IdLinha { get; set; }
        public string IdTabela { get; set; }
        public string IdJornada { get; set; }
        public long CodigoEnlace { get; set; }
        public long EnlaceOrigemGrupo { get; set; }
        public long EnlaceDestinoGrupo { get; set; }
        public string EnlaceIdentificador { get; set; }
        /// <summary>
        /// Both times are plain strings, so no parsing or format check happens in this type.
        /// </summary>
        public string TermOrigemHoraSaidaPrev { get; set; }
        public string TermDestinoHoraChegadaPrev { get; set; }
        /// <summary>
        /// Unlike the times above, this value is an int.
        /// </summary>
        public int TempoUltimoUtilizado { get; set; }
        public TabelaResponse Previsoes { get; set; }
    }
}
