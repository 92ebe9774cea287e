/*
 * Downloads the vehicle's planned FCVs and lines from the server and stores them in Realm, both on
 * a five-minute timer and on demand. IniciarTimer creates the timer once. Each tick hops to the
 * main thread and calls ExecuteAsync, which stops the timer for the length of a run and starts it
 * again at the end. A run reads the codes of the FCVs already stored and asks the API for the
 * planning. It then applies removals, inserts and cross-links inside one write transaction, using
 * a reflection mapper that fills Realm objects from tabular payloads by matching column names to
 * property names.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class ResumoBusSharedService : BaseService, IResumoSyncService, ISyncService
    {
        private readonly ISessionService _sessionService;
        /// <summary>
        /// Null until IniciarTimer runs, and ExecuteAsync dereferences it, so IniciarTimer has to
        /// be called first. Its Enabled flag also tells ExecuteAsync whether a run is already in
        /// progress.
        /// </summary>
        private System.Timers.Timer _timer;

        public ResumoBusSharedService(ISessionService sessionService) : base(sessionService.IpPorta)
        {
            _sessionService = sessionService;
        }

        public void IniciarTimer()
        {
            // Only the first call creates and starts the timer; later calls leave the running one
            // alone.
            if (_timer == null)
            {
                // Five minutes gives an interval of 300000 ms.
                var timer = TimeSpan.FromMinutes(5);
                _timer = new System.Timers.Timer(timer.TotalMilliseconds);
                _timer.Elapsed += (sender, e) =>
                {
                    // System.Timers.Timer raises Elapsed on a pool thread, so the sync is
                    // marshalled onto the main thread before it runs.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        await ExecuteAsync();
                    });
                };
                _timer.Start();
            }
        }

        public async Task ExecuteAsync()
        {
            // A disabled timer means another run has stopped it and is still going, so this call
            // returns. This keeps a timer tick and a call from ResumoService.GetAsync from syncing
            // at the same time.
            if (!_timer.Enabled)
            {
                return;
            }

            _timer.Stop();

            try
            {
                // Without a server address there is nothing to call; restarting the timer lets the
                // next tick try again.
                if (string.IsNullOrEmpty(_sessionService.IpPorta))
                {
                    _timer.Start();
                    return;
                }

                string codigoslocais = string.Empty;
                using (Realm realm = GetRealmInstance())
                {
                    // Codes of all stored FCVs joined by commas, e.g. 12,15,20; an empty table
                    // gives an empty string.
                    codigoslocais = string.Join(",", realm.All<FCV>().AsEnumerable().Select(s => s.Codigo));
                }


                // The local codes are sent with the access token and the vehicle identifier. The
                // response supplies codes to delete, FCVs to insert and lines to insert.
                FCVPlanejamentoResponse jornada = await Api.GetPlanejamento(_sessionService.AccessToken, _sessionService.Veiculo.Identificador, codigoslocais);

                // Every removal and insert below shares this one transaction. If any step throws,
                // disposing it without Commit discards all of it, and DadosCarregados is not
                // reached.
                using (Realm realm = GetRealmInstance())
                using (var writeTransation = realm.BeginWrite())
                {
                    // Deletes each stored FCV whose code the server listed for removal.
                    foreach (long codigoFcv in jornada?.FCVsRemover)
                    {
                        realm.RemoveRange(realm.All<FCV>().Where(w => w.Codigo == codigoFcv));
                    }

                    foreach (FCVResponse fcv in jornada?.FCVs)
                    {
                        FCV fcvLocal = new FCV
                        {
                            Codigo = fcv.Codigo,
                            CodigoLinha = fcv.CodigoLinha,
                            DataExecucao = fcv.DataExecucao,
                            DataHoraAtivacao = fcv.DataHoraAtivacao,
                            DataHoraFimPrevisto = fcv.DataHoraFimPrevisto,
                            DataHoraFimRealizado = fcv.DataHoraFimRealizado,
                            DataHoraInicio = fcv.DataHoraInicio,
                            IdentificadorJornada = fcv.IdentificadorJornada,
                            IdentificadorLinha = fcv.IdentificadorLinha,
                            IdentificadorTabela = fcv.IdentificadorTabela,
                            IdVeiculo = fcv.IdVeiculo,
                            TipoVeiculo = fcv.TipoVeiculo,
                            Viagens = fcv.Viagens,
                            ViagensPrevistasReal = fcv.ViagensPrevistasReal,
                            ViagensRealizadas = fcv.ViagensRealizadas
                        };

                        // With update false, Realm rejects an object whose primary key already
                        // exists, if the class declares one. Terminals below use update true and
                        // are upserted instead.
                        realm.Add(fcvLocal, false);

                        // Each row of the Terminais table becomes a Terminal linked to the FCV
                        // just added.
                        ToList<Terminal>(fcv.Terminais)
                            .ForEach(item =>
                            {
                                item.FCV = fcvLocal;
                                realm.Add(item, true);
                            });

                        foreach (var percPrevisao in fcv.PercPrevisoes)
                        {
                            PercentualPrevisao percentual = new PercentualPrevisao
                            {
                                Codigo = percPrevisao.Codigo,
                                CodigoEnlace = percPrevisao.CodigoEnlace,
                                CodigoLinhasTabelas = percPrevisao.CodigoEnlace,
                                EnlaceDestinoGrupo = percPrevisao.EnlaceDestinoGrupo,
                                EnlaceIdentificador = percPrevisao.EnlaceIdentificador,
                                EnlaceOrigemGrupo = percPrevisao.EnlaceOrigemGrupo,
                                FCV = fcvLocal,
                                IdJornada = percPrevisao.IdJornada,
                                IdLinha = percPrevisao.IdLinha,
                                IdTabela = percPrevisao.IdTabela,
                                TermDestinoHoraChegadaPrev = percPrevisao.TermDestinoHoraChegadaPrev,
                                TempoUltimoUtilizado = percPrevisao.TempoUltimoUtilizado,
                                TermOrigemHoraSaidaPrev = percPrevisao.TermOrigemHoraSaidaPrev
                            };
                            realm.Add(percentual, false);

                            // Forecast rows are mapped the same way and linked to their
                            // PercentualPrevisao.
                            ToList<PrevisaoItinerario>(percPrevisao.Previsoes)
                                .ForEach(item =>
                                    {
                                        item.PercentualPrevisao = percentual;
                                        realm.Add(item, false);
                                    });
                        }
                    }

                    // Each line brings its Enlaces, and each Enlace brings its itineraries, its
                    // detours with their points, and its bus stops. All of these are mapped from
                    // tables and linked to the object that contains them.
                    foreach (var linha in jornada?.Linhas)
                    {
                        Linha linhaLocal = new Linha
                        {
                            Codigo = linha.Codigo,
                            Descricao = linha.Descricao,
                            Identificador = linha.Identificador
                        };
                        realm.Add(linhaLocal, false);

                        foreach (var enlace in linha.Enlaces)
                        {
                            Enlace enlaceLocal = new Enlace
                            {
                                Codigo = enlace.Codigo,
                                CodigoLinha = enlace.CodigoLinha,
                                CodigoTerminalFim = enlace.CodigoTerminalFim,
                                CodigoTerminalInicio = enlace.CodigoTerminalInicio,
                                Descricao = enlace.Descricao,
                                DistanciaTotalMetros = enlace.DistanciaTotalMetros,
                                Identificador = enlace.Identificador,
                                Linha = linhaLocal,
                                ToleranciaChegadaAdiantada = enlace.ToleranciaChegadaAdiantada,
                                ToleranciaChegadaAtrasada = enlace.ToleranciaChegadaAtrasada,
                            };
                            realm.Add(enlaceLocal, false);

                            ToList<Itinerario>(enlace.Itinerarios)
                                .ForEach(item =>
                                    {
                                        item.Enlace = enlaceLocal;
                                        realm.Add(item, false);
                                    });

                            foreach (var desvio in enlace.Desvios)
                            {
                                Desvio desvioLocal = new Desvio
                                {
                                    Codigo = desvio.Codigo,
                                    CodigoEnlace = desvio.CodigoEnlace,
                                    CodigoPontoFinal = desvio.CodigoPontoFinal,
                                    CodigoPontoInicial = desvio.CodigoPontoInicial,
                                    Enlace = enlaceLocal
                                };

                                realm.Add(desvioLocal, false);

                                ToList<PontoDesvio>(desvio.Pontos)
                                    .ForEach(item =>
                                    {
                                        item.Desvio = desvioLocal;
                                        realm.Add(item, false);
                                    });
                            }

                            ToList<PontoOnibus>(enlace.PontosDeOnibus)
                                .ForEach(item =>
                                    {
                                        item.Enlace = enlaceLocal;
                                        realm.Add(item, false);
                                    });
                        }
                    }

                    // Runs after all lines are added so the lookup can find them, and it covers
                    // every stored Terminal, not only those from this response. First throws when
                    // no Linha has the terminal's CodigoLinha, which abandons the whole
                    // transaction.
                    foreach (Terminal terminalLocal in realm.All<Terminal>())
                    {
                        Linha linha = realm.All<Linha>().First(w => w.Codigo == terminalLocal.CodigoLinha);
                        terminalLocal.Linha = linha;
                        realm.Add(linha, true);
                    }

                    // Same pass for the Enlace link, matched on CodigoEnlace, so it needs the
                    // Enlaces inserted above.
                    foreach (Terminal terminalLocal in realm.All<Terminal>())
                    {
                        Enlace enlace = realm.All<Enlace>().First(w => w.Codigo == terminalLocal.CodigoEnlace);
                        terminalLocal.Enlace = enlace;
                        realm.Add(terminalLocal, true);
                    }

                    // Links each stored PercentualPrevisao to the Enlace whose code equals its
                    // CodigoEnlace, again across all rows in the database.
                    foreach (PercentualPrevisao percentualPrevisaoLocal in realm.All<PercentualPrevisao>())
                    {
                        Enlace enlace = realm.All<Enlace>().First(w => w.Codigo == percentualPrevisaoLocal.CodigoEnlace);
                        percentualPrevisaoLocal.Enlace = enlace;
                        realm.Add(percentualPrevisaoLocal, true);
                    }

                    writeTransation.Commit();
                }


                // Reached only after a successful commit.
                _sessionService.DadosCarregados();
            }
            catch (Exception e)
            {
            }

            // The timer restarts after failures too; when IpPorta is empty it is restarted before
            // the early return.
            _timer.Start();
        }

        /// <summary>
        /// Turns a column/row table into objects of T. Each public property whose name appears in
        /// Colunas gets the value at the same position in the row. Example: Colunas [Codigo,
        /// Latitude] and row [7, -23.5] give Codigo = 7 and Latitude = -23.5, converted to the
        /// property types. Other properties keep their defaults, unknown columns are ignored, and
        /// output order follows Linhas.
        /// </summary>
        private List<T> ToList<T>(TabelaResponse tabela) where T : class, new()
        {
            List<T> itinerarios = new List<T>();

            foreach (var linha in tabela.Linhas)
            {
                T obj = new T();

                List<PropertyInfo> propertyInfos = obj.GetType().GetProperties().ToList();
                for (int i = 0; i < propertyInfos.Count; i++)
                {
                    object val = FindValue(propertyInfos[i].Name, tabela.Colunas, linha);
                    // Null means either that no column has this name or that the cell is null;
                    // both leave the property untouched.
                    if (val != null)
                    {
                        SetValue(obj, propertyInfos[i].Name, val);
                    }
                }

                itinerarios.Add(obj);
            }

            return itinerarios;
        }

        private object FindValue(string propName, List<string> colunas, List<object> valores)
        {
            // Column lookup uses default string equality, so names must match exactly, including
            // case.
            int index = colunas.IndexOf(propName);
            return index != -1 ? valores[index] : null;
        }

        /// <summary>
        /// Writes the public instance field and the public instance property of that name,
        /// whichever exist, after converting the value to the member's type.
        /// </summary>
        private void SetValue(object obj, string propertyName, object value)
        {
            if (obj == null)
            {
                return;
            }

            Type type = obj.GetType();

            FieldInfo field = type.GetField(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
            {
                field.SetValue(obj, ConvertValue(field.FieldType, value));
            }

            PropertyInfo prop = type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (prop != null)
            {
                prop.SetValue(obj, ConvertValue(prop.PropertyType, value));
            }
        }

        /// <summary>
        /// DateTimeOffset is parsed from the value's string form and DateTime goes through
        /// Convert.ToDateTime. TimeSpan requires the value to be a string such as 01:30:00.
        /// </summary>
        private object ConvertValue(Type destinationType, object value)
        {
            if (destinationType == typeof(DateTimeOffset))
            {
                return DateTimeOffset.Parse(value.ToString());
            }
            if (destinationType == typeof(DateTime))
            {
                return Convert.ToDateTime(value);
            }
            if (destinationType == typeof(TimeSpan))
            {
                return TimeSpan.Parse((string)value);
            }


            // Any other type goes through Convert.ChangeType unless the value already has exactly
            // that type. For example, a long 5 for an int property becomes int 5, and a string for
            // a string property is returned as is.
            return destinationType != value.GetType() ? Convert.ChangeType(value, destinationType) : value;
        }
    }
}
