/*
 * Plain IProgramacao for API data. Each instance starts with a fresh GUID string as Codigo unless
 * the data sets one, and SetMeses replaces Meses with a copied list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dalnolia.Mobile.Triip
{
     public class ProgramacaoResponse : IProgramacao
    {
        public string Codigo { get; set; } = System.Guid.NewGuid().ToString();
        
        public int Sentido { get; set; }

        public IList<int> Meses { get; set; }

        public IEnumerable<SaidaResponse> Saidas { get; set; }

        public void SetMeses(IEnumerable<int> meses)
        {
            Meses = meses.ToList();
        }
    }
}
