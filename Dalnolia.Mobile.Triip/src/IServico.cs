/*
 * A service code whose service types can be replaced only through SetTipoServico.
 */
using System.Collections.Generic;
namespace Dalnolia.Mobile.Triip
{
    public interface IServico
    {
        string Codigo { get; set; }

        IList<TipoServico> TiposServico { get; }

        void SetTipoServico(IEnumerable<TipoServico> tipos);
    }
}
