/*
 * A day with departure times, where the time list is replaced only through SetHorarios.
 */
using System.Collections.Generic;
namespace Dalnolia.Mobile.Triip
{
    public interface ISaida
    {
        void SetHorarios(IEnumerable<string> horarios);

        int Dia { get; set; }

        IList<string> Horarios { get; }
    }
}
