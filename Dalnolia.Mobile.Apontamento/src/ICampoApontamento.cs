/*
 * Declares the members of a stored field value that CampoApontamento implements, including its
 * link to the owning Apontamento.
 */
namespace Dalnolia.Mobile.Apontamento
{
    public interface ICampoApontamento
    {
        string Id { get; set; }

        string IdCampo { get; set; }

        string ValorCampo { get; set; }

        string IdValorValido { get; set; }

        int Status { get; set; }

        Apontamento Apontamento { get; set; }
    }
}
