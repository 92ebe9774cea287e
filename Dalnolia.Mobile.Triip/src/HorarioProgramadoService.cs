using System;
using System.Collections.Generic;
using System.Linq;
using Realms;

namespace Dalnolia.Mobile.Triip
{
    /// <summary>
    /// Builds the departure list for today's weekday and current month; every time it returns
    /// carries the codes of the programmings that offer it.
    /// </summary>
    public class HorarioProgramadoService : BaseService, IHorarioProgramadoService
    {
        public IEnumerable<HorarioProgramadoWrapper> Get(int sentidoLinha, string[] servicosCodigo)
        {
            // Atribui os valores numéricos do mes corrente e do dia da semana
            var hoje = DateTime.Now.Date;
            // DayOfWeek runs from Sunday = 0 to Saturday = 6, and this is the value Saida.Dia is
            // compared against.
            int diaSemana = (int)hoje.DayOfWeek;
            var mes = DateTime.Now.Month;
            // The whole query and wrapper building stay inside the lock and the Realm instance, so
            // no Realm object is read after the instance is disposed.
            lock(__lockObj) {
                using (var realm = this.GetRealmInstance())
                {
                    // realiza a query de acordo com sentido da linha, servico e
                    // de acordo com as saidas que possuam os meses e o dia da semana
                    var allSaidasNormal = realm.All<Saida>().AsEnumerable()
                        .Where(w => servicosCodigo.Contains(w.Programacao.Servico.Codigo) && 
                                    w.Programacao.Sentido == sentidoLinha && 
                                    w.Programacao.Meses.Contains(mes) && 
                                    w.Dia == diaSemana).AsEnumerable();

                    // junta os horarios de todas as saidas
                    var allHorarios = allSaidasNormal.SelectMany(s => s.Horarios).AsEnumerable();

                    // se o serviço for circular, preciso retirar os horarios que são iguais,
                    // para que mostre todos os horarios disponíveis do servico circular
                    if (servicosCodigo.Count() > 1)
                    {
                        // mantem apenas os horarios que se repetem
                        allHorarios = allHorarios.GroupBy(g => g)
                            .Where(w => w.Count() > 1)
                            .Select(s => s.Key)
                            .ToList();
                    }

                    // cria uma lista do wrapper que contem o novo tipo
                    var wrapperList = new List<HorarioProgramadoWrapper>();

                    // para cada horario resultante, registra na lista de resposta
                    // um wrapper contendo o horario e os codigos de todas as programacoes
                    // que contem esse mesmo horario
                    foreach (var hora in allHorarios) 
                    {
                        // pega as saidas que contem o horario
                        var saidas = allSaidasNormal.Where(w => w.Horarios.Contains(hora));
                        // A time is linked to every matching saida, e.g. 07:00 in saidas of
                        // programmings P1 and P2 gives ["P1", "P2"]; two saidas of one programming
                        // repeat its code.
                        var wrapper = new HorarioProgramadoWrapper
                        {
                            CodigosProgramacoes = saidas.Select(s => s.Programacao.Codigo).ToArray(),
                            Horario = hora
                        };

                        // adicona na lista de resposta
                        wrapperList.Add(wrapper);
                    }
                    
                    // wrapperList is fully built here, so callers never enumerate a lazy query
                    // over a closed Realm.
                    return wrapperList;
                }
            }
        }
    }
}
