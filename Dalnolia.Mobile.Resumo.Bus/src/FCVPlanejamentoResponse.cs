/*
 * Groups, for one IdVeiculo, lists of FCVResponse and LinhaResponse records, plus long codes under
 * FCVsRemover.
 */
using System.Collections.Generic;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class FCVPlanejamentoResponse
    {
        public string IdVeiculo { get; set; }
        public List<FCVResponse> FCVs { get; set; }
        public List<LinhaResponse> Linhas { get; set; }
        public List<long> FCVsRemover { get; set; }
    }
}
