/*
 * Plain ISaida for API data: a day number and its time strings. SetHorarios replaces the list with
 * a copy.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dalnolia.Mobile.Triip
{
    public class SaidaResponse : ISaida
    {
        public int Dia { get; set; }
        public IList<string> Horarios { get; set; }

        public void SetHorarios(IEnumerable<string> horarios)
        {
            Horarios = horarios.ToList();
        }
    }
}
