/*
 * Lists lines and checks whether a set of line codes has compatible data.
 */
using System.Collections.Generic;

namespace Dalnolia.Mobile.Triip
{
    public interface ILinhaService
    {
        IEnumerable<LinhaWrapper> Get();

        bool HasDadosCompativeis(string[] codigosLinha);
    }
}
