/*
 * Lists scheduled times for a direction and a set of service codes.
 */
using System.Collections.Generic;

namespace Dalnolia.Mobile.Triip
{
    public interface IHorarioProgramadoService
    {
        IEnumerable<HorarioProgramadoWrapper> Get(int sentidoLinha, string[] servicosCodigo);
    }
}
