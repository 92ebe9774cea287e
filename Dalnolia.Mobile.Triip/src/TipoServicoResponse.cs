/*
 * Plain service-type record from API data: a code and its description.
 */
namespace Dalnolia.Mobile.Triip
{
    public class TipoServicoResponse : ITipoServico
    {
        public string Codigo { get; set; }
        public string Descricao { get; set; }
    }
}
