/*
 * Display values for the summary: terminal names, planned arrival as HH:mm, forecast minutes (null
 * when none), progress percentage and consumption averages.
 */
namespace Dalnolia.Mobile.Resumo.Bus
{
    public class ResumoWrapper
    {
        public string Origem { get; set; }
        public string Destino { get; set; }
        public string HoraPlanejado { get; set; }
        public int? Previsao { get; set; }
        public double DistanciaPercentual { get; set; }
        public double ConsumoDia { get; set; }
        public double ConsumoAtual { get; set; }
    }
}
