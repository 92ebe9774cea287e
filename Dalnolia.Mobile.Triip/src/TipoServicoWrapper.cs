/*
 * Plain code-and-description holder implementing ITipoServico.
 */
namespace Dalnolia.Mobile.Triip
{
    public class TipoServicoWrapper : ITipoServico
    {
        public string Codigo { get; set; }
        public string Descricao { get; set; }
    }
}
