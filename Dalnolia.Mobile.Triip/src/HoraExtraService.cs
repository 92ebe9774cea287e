/*
 * Returns the codes of the schedules for the given services that run in one direction, in the
 * current month and on today's weekday. The data is read from Realm under a lock. Matches are then
 * reduced to one per direction and line, keeping the first found.
 */
using System;
using System.Linq;
using Realms;

namespace Dalnolia.Mobile.Triip
{
    public class HoraExtraService : BaseService, IHoraExtraService
    {
        public string[] GetProgramacoes(string[] servicosCodigo, int sentido)
        {
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    var mes = DateTime.Now.Month;
                    var diaSemana = (int)DateTime.Now.DayOfWeek;

                    var programacoes = servicosCodigo
                        .SelectMany(servico => realm.Find<Servico>(servico)
                                .Programacoes
                                .Where(w => w.Sentido == sentido)
                                .AsEnumerable()
                                .Where(prog => prog.Meses.Contains(mes))
                                .Where(w => w.Saidas.Any(a => a.Dia == diaSemana))).ToList();

                    programacoes = programacoes.GroupBy(g => new { g.Sentido, g.Servico.Linha.Codigo }).Select(s => s.First()).ToList();

                    // With several services, exactly two schedules must remain. For example, three
                    // services spread over two lines pass; any other count returns null.
                    if (servicosCodigo.Length > 1 && programacoes.Count != 2)
                    {
                        return null;
                    }

                    return programacoes.Select(s => s.Codigo).ToArray();
                }
            }
        }
    }
}
