/*
 * Plain settable record with no logic that pairs a code, an enlace code and start and end point
 * codes with a TabelaResponse of Pontos.
 */
namespace Dalnolia.Mobile.Resumo.Bus
{
    public class DesvioResponse
    {
        public long Codigo { get; set; }
        public long CodigoEnlace { get; set; }
        public long CodigoPontoInicial { get; set; }
        public long CodigoPontoFinal { get; set; }
        public TabelaResponse Pontos { get; set; }
    }
}
