/*
 * A service type given as a code and a description.
 */
namespace Dalnolia.Mobile.Triip
{
    public interface ITipoServico
    {
       string Codigo { get; set; }

       string Descricao { get; set; }
    }
}
