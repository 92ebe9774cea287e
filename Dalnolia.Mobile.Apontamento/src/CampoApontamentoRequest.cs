/*
 * Carries one field value of an apontamento, named by IdCampo, with ValorCampo, IdValorValido and
 * an integer Status alongside it.
 */
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Apontamento
{
    public class CampoApontamentoRequest : BaseWrapper
    {
        public string IdCampo { get; set; }

        public string ValorCampo { get; set; }

        public string IdValorValido { get; set; }

        public int Status { get; set; }

    }
}
