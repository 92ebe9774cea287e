/*
 * Plain data holder for the paused-trip summary: trip rows, driver name and vehicle text.
 */
using System.Collections.Generic;

namespace Dalnolia.Mobile.Triip
{
    public class ViagemPausadaWrapper
    {
        public List<ViagemEmExecucaoWrapper> Linhas { get; set; }
        public string Motorista { get; set; }
        public string Veiculo { get; set; }
    }
}
