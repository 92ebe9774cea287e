/*
 * Gives destinations for the chosen service codes, or a default set.
 */
using System.Collections.Generic;

namespace Dalnolia.Mobile.Triip
{
    public interface IDestinoService
    {
        IEnumerable<DestinoWrapper> Get(string[] servicosCodigo);

        IEnumerable<DestinoWrapper> GetDefault();
    }
}
