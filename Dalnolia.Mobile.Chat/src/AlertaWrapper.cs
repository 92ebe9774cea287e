/*
 * Holds one alert's copied fields. UrlSvg turns an Icone of "x" into
 * "Dalnolia.Mobile.OpAssist.Shared.Images.x.svg".
 */
namespace Dalnolia.Mobile.Chat
{
    public class AlertaWrapper
    {
        public long? Id { get; set; }

        public string Icone { get; set; }

        public string Descricao { get; set; }

        public bool Critico { get; set; }

        public string UrlSvg => "Dalnolia.Mobile.OpAssist.Shared.Images." + Icone + ".svg";
    }
}
