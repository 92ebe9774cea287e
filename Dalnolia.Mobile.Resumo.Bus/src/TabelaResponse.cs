/*
 * Column names, plus rows whose values follow the same column order.
 */
using System.Collections.Generic;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class TabelaResponse
    {
        public List<string> Colunas { get; set; }
        public List<List<object>> Linhas { get; set; }
    }
}
