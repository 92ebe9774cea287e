/*
 * Holds preformatted strings for the trip summary screen; ResumoBusService.Get fills every
 * property.
 */
namespace Dalnolia.Mobile.Triip
{
    public class ResumoBusWrapper
    {
        public string Motorista { get; set; }

        public string Veiculo { get; set; }

        public string Linha { get; set; }

        public string DataViagem { get; set; }

        public string HorarioViagem { get; set; }

        public string Tipo { get; set; }

        public string Destino { get; set; }
    }
}
