/*
 * A programming code with a direction and a month list that can only be replaced through SetMeses.
 */
using System.Collections.Generic;
namespace Dalnolia.Mobile.Triip
{
    public interface IProgramacao
    {
        string Codigo { get; set; }
        int Sentido { get; set; }
        IList<int> Meses { get; }

        void SetMeses(IEnumerable<int> meses);
    }
}
