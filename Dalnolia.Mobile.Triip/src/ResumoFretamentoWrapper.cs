/*
 * Display-ready strings for the summary screen, each already formatted by ResumoFretamentoService.
 */
namespace Dalnolia.Mobile.Triip
{
    public class ResumoFretamentoWrapper
    {
        public string Tipo { get; set; }
        public string CodigoAutorizacao { get; set; }
        public string Motorista { get; set; }
        public string Veiculo { get; set; }
    }
}
