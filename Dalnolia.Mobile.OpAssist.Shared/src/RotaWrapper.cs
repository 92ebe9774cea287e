/*
 * Route with a numeric code and a description, listed in VinculacaoWrapper.CodigosRota.
 */
namespace Dalnolia.Mobile.OpAssist.Shared
{
    public class RotaWrapper
    {
        public long Codigo { get; set; }

        public string Descricao { get; set; }
    }
}
