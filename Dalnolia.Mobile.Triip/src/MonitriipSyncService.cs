/*
 * Sends locally stored trip log records from a Realm database to two remote endpoints and deletes
 * them once both have taken them. ExecuteAsync handles six log types in a fixed order. For each
 * type it reads pending rows into request objects and sends them to _apiAntt with the configured
 * token through PostLog, which writes the response or error back onto the row. It then sends rows
 * to Api through PostPutReplicacao and deletes rows flagged as synced on both sides. The row flags
 * SincronizadoAntt, SincronizadoReplicacao, ReplicacaoHabilitada and Atualizacao carry state
 * between these steps and between runs.
 */
using Newtonsoft.Json;
using Realms;
using Refit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Triip
{
    /// <summary>
    /// Realm access in this class is wrapped in lock (__lockObj) and a short-lived
    /// GetRealmInstance(), so reads and writes from concurrent runs are serialized on that lock
    /// object.
    /// </summary>
    public class MonitriipSyncService : BaseService, IMonitriipSyncService, OpAssist.Shared.ISyncService
    {
        /// <summary>
        /// Stays null when sync is disabled at construction, so any code that touches it must first
        /// check CanExecuteSync, as ExecuteAsync does.
        /// </summary>
        private readonly IApiAnttRestfull _apiAntt;
        private readonly ISessionService _sessionService;
        /// <summary>
        /// Supplies CanExecuteSync, UrlAntt and TokenAntt; the token is passed explicitly on every
        /// _apiAntt call rather than set on the HttpClient.
        /// </summary>
        private readonly OpAssist.Shared.IConfiguracaoAntt _configuracaoAntt;
        private readonly OpAssist.Shared.IAnalyticsService _analyticsService;

        /// <summary>
        /// Builds the _apiAntt client only when the configuration allows sync;
        /// sessionService.IpPorta goes to the base class, and the session is kept for the vehicle
        /// plate used in the driver workday requests.
        /// </summary>
        public MonitriipSyncService(ISessionService sessionService,
            OpAssist.Shared.IConfiguracaoAntt configuracaoAntt, OpAssist.Shared.IAnalyticsService analyticsService) : base(sessionService.IpPorta)
        {
            if (configuracaoAntt.CanExecuteSync)
            {
                // Refit client with a 25-second request timeout; requests that exceed it throw and
                // are recorded by PostLog as failed sends for that row.
                _apiAntt = RestService.For<IApiAnttRestfull>(new HttpClient()
                {
                    BaseAddress = new Uri(configuracaoAntt.UrlAntt),
                    Timeout = TimeSpan.FromSeconds(25)
                },
                            new RefitSettings
                            {
                                ContentSerializer = new NewtonsoftJsonContentSerializer(new JsonSerializerSettings
                                {
                                    ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
                                })
                            });
            }

            _analyticsService = analyticsService;
            _configuracaoAntt = configuracaoAntt;
            _sessionService = sessionService;
        }

        /// <summary>
        /// Entry point for one sync pass; the steps are awaited one after another, so each log row
        /// is sent, replicated and pruned in this order and a slow endpoint delays the remaining
        /// types.
        /// </summary>
        public async Task ExecuteAsync()
        {
            // Returning here also keeps the null _apiAntt from being dereferenced when the
            // constructor skipped creating it.
            if (!_configuracaoAntt.CanExecuteSync)
            {
                return;
            }

            // The order inside each group matters: the _apiAntt send sets ReplicacaoHabilitada,
            // which the replication query then needs, and deletion needs both synced flags set by
            // the two earlier steps.
            await PostLogInicioFimViagemRegular();
            await PostPutLogInicioFimViagemRegularReplicacao();
            DeleteLogsSincronizados<LogInicioFimViagemRegular>();

            await PostLogInicioFimViagemFretamento();
            await PostPutLogInicioFimViagemFretamentoReplicacao();
            DeleteLogsSincronizados<LogInicioFimViagemFretamento>();

            await PostLogViagemEmbarque();
            await PostLogViagemEmbarqueReplicacao();
            // Embarkation logs use their own delete because their Bilhetes child rows must be
            // removed as well as the parent log.
            DeleteLogViagemEmbarque();

            await PostLogDetectorParada();
            await PostPutLogDetectorParadaReplicacao();
            DeleteLogsSincronizados<LogDetectorParada>();

            await PostLogVelocidadeTempoLocalizacao();
            await PostPutLogVelocidadeTempoLocalizacao();
            DeleteLogsSincronizados<LogVelocidadeTempoLocalizacao>();

            await PostLogJornadaTrabalhoMotorista();
            await PostPutLogJornadaTrabalhoMotoristaReplicacao();
            DeleteLogsSincronizados<LogJornadaTrabalhoMotorista>();
        }

        /// <summary>
        /// Awaits an already-started _apiAntt request and records its outcome on the Realm row with
        /// primary key id. A normal reply or an error reply with a parsable body marks the row as
        /// synced. A failure with no usable body stores a generic message, code "99" and the
        /// exception details. A repeated identical failure also turns off replication for that row.
        /// </summary>
        private async Task PostLog<T>(Task<AnttResponse> action, string id) where T : RealmObject, ILogAntt
        {
            AnttResponse result = null;
            // Set only on the failure paths, so it is non-null exactly when result.Sincronizado
            // ends up false.
            Exception exception = null;

            try
            {
                var antt = await action;
                result = antt;
                // A reply without an exception counts as delivered, whatever Codigo or Erros it
                // carries; those are stored on the row below.
                result.Sincronizado = true;
            }
            catch (ApiException apiException)
            {
                // Refit throws ApiException for a non-success HTTP status; the body is parsed so
                // the server's error codes can be kept.
                try
                {
                    result = JsonConvert.DeserializeObject<AnttResponse>(apiException.Content);
                    // An error status with a readable body is still treated as synced, so the row
                    // is not resent; its Erros are saved in RespostaAnttErros instead.
                    result.Sincronizado = true;
                }
                catch (Exception ex)
                {
                    result = new AnttResponse
                    {
                        Mensagem = "Problemas de envio de log ANTT",
                        Erros = new List<AnttErrosRespose> { new AnttErrosRespose { Codigo = "99", Descricao = ex.Message } },
                        Sincronizado = false
                    };
                    exception = ex;
                    // Reports the innermost exception, since network failures are often wrapped,
                    // for example an HttpRequestException around a socket error.
                    _analyticsService.RegisterError(GetLastException(ex));
                }
            }
            catch (Exception ex)
            {
                result = new AnttResponse
                {
                    Mensagem = "Problemas de envio de log ANTT",
                    Erros = new List<AnttErrosRespose> { new AnttErrosRespose { Codigo = "99", Descricao = ex.Message } },
                    Sincronizado = false
                };
                exception = ex;
                _analyticsService.RegisterError(GetLastException(ex));
            }
            finally
            {
                // result is set on every catch branch, so in practice this is skipped only if the
                // first try's assignment path never ran.
                if (result != null)
                {
                    // The lock and a fresh Realm instance per write keep this transaction from
                    // interleaving with the query and delete methods that use the same lock.
                    lock (__lockObj)
                    {
                        using (var realm = GetRealmInstance())
                        {
                            using (var transaction = realm.BeginWrite())
                            {
                                // Looks the row up again by primary key because the request object
                                // was built from a copy taken in an earlier, already disposed
                                // Realm instance.
                                var log = realm.Find<T>(id);

                                log.RespostaAnttCodigo = result.Codigo;
                                // An empty or missing transaction id is stored as "0" rather than
                                // null.
                                log.RespostaAnttId = string.IsNullOrEmpty(result.IdTransacao) ? "0" : result.IdTransacao;
                                log.RespostaAnttMensagem = result.Mensagem;
                                log.SincronizadoAntt = result.Sincronizado;
                                // Stores the error list as JSON text; with no errors the column is
                                // the empty string, not null.
                                log.RespostaAnttErros = result.HasErrors ? JsonConvert.SerializeObject(result.Erros) : string.Empty;
                                log.DataHoraEnvioAntt = DateTimeOffset.UtcNow;
                                // Every send attempt re-enables replication so the new outcome is
                                // pushed to Api; the block below can turn it back off.
                                log.ReplicacaoHabilitada = true;
                                log.StackTrace = string.Empty;

                                if (!result.Sincronizado)
                                {
                                    // Compares the new failure with the previous one stored on the
                                    // row. Example: a first timeout saves its type and message and
                                    // leaves replication on. A second timeout with the same
                                    // message matches, so replication stays off and Api is not
                                    // sent a duplicate failure. A different error turns it back
                                    // on.
                                    if (exception.GetType().ToString() == log.ExceptionType &&
                                        exception.Message == log.ExceptionMessage)
                                    {
                                        log.ReplicacaoHabilitada = false;
                                    }

                                    log.ExceptionType = exception.GetType().ToString();
                                    log.ExceptionMessage = exception.Message;

                                    // Keeps only the innermost exception's stack trace; the type
                                    // and message above come from the outer exception.
                                    log.StackTrace = GetLastException(exception)?.StackTrace;
                                }

                                // Passing true updates the existing row with this primary key
                                // instead of inserting a new one.
                                realm.Add(log, true);
                                transaction.Commit();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Awaits a replication request to Api and, on success, copies the current ANTT sync flag
        /// into SincronizadoReplicacao on the row. Any exception is reported and leaves the row
        /// untouched, so it is picked up again on the next pass.
        /// </summary>
        private async Task PostPutReplicacao<T>(Task<ApiDataResponse> action, string id) where T : RealmObject, ILogAntt
        {
            try
            {
                await action;

                lock (__lockObj)
                {
                    using (var realm = GetRealmInstance())
                    {
                        using (var transaction = realm.BeginWrite())
                        {
                            var log = realm.Find<T>(id);

                            // Copies the ANTT outcome rather than setting true: a row replicated
                            // while still failing at ANTT keeps SincronizadoReplicacao false, so
                            // it is neither deleted nor dropped from later replication.
                            log.SincronizadoReplicacao = log.SincronizadoAntt;
                            // Turned off until the next _apiAntt attempt re-enables it, so an
                            // unchanged row is not replicated twice.
                            log.ReplicacaoHabilitada = false;
                            // After the first successful replication the row is marked as existing
                            // remotely, and later passes choose the Put call instead of Post.
                            log.Atualizacao = true;

                            realm.Add(log, true);
                            transaction.Commit();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _analyticsService.RegisterError(ex);
            }
        }

        /// <summary>
        /// Chooses which rows a pass should send. The ANTT pass takes rows not yet synced there.
        /// The replication pass takes rows not yet confirmed by Api whose replication is enabled,
        /// so a row waits for an ANTT attempt before it is replicated.
        /// </summary>
        private IQueryable<T> GetAnttReplicacaoQuery<T>(IQueryable<T> query, bool isAntt) where T : RealmObject, ILogAntt
        {
            return isAntt ? query.Where(a => !a.SincronizadoAntt)
                          : query.Where(a => !a.SincronizadoReplicacao && a.ReplicacaoHabilitada);
        }

        /// <summary>
        /// Deletes rows of type T only when both endpoints have confirmed them; committing with
        /// nothing matched is harmless.
        /// </summary>
        private void DeleteLogsSincronizados<T>() where T : RealmObject, ILogAntt
        {
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    using (var transaction = realm.BeginWrite())
                    {
                        var query = realm.All<T>().Where(w => w.SincronizadoAntt && w.SincronizadoReplicacao);
                        realm.RemoveRange(query);
                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Follows InnerException down the chain and returns the deepest one; an exception with no
        /// inner exception is returned as is.
        /// </summary>
        private Exception GetLastException(Exception ex)
        {
            if (ex.InnerException != null)
            {
                return GetLastException(ex.InnerException);
            }
            return ex;
        }

        #region Logs
        #region InicioFimViagemRegular
        /// <summary>
        /// Sends each regular trip start/end row that is not yet synced to ANTT, oldest event
        /// first, one request at a time.
        /// </summary>
        private async Task PostLogInicioFimViagemRegular()
        {
            // Sorting happens on the materialized list after the Realm instance is disposed, so
            // the query itself stays unordered.
            var suites = GetLogsInicioFimViagemRegularRequest().OrderBy(o => o.DataHoraEvento);

            foreach (var suite in suites)
            {
                // The _apiAntt call starts the HTTP request before PostLog is entered; PostLog
                // only awaits it and handles its outcome.
                await PostLog<LogInicioFimViagemRegular>(_apiAntt.PostLogInicioFimViagemRegular(_configuracaoAntt.TokenAntt, suite),
                    suite.IdLogDispositivo);
            }
        }

        /// <summary>
        /// Replicates regular trip rows to Api, using Put for rows already sent once (Atualizacao)
        /// and Post for rows sent for the first time.
        /// </summary>
        private async Task PostPutLogInicioFimViagemRegularReplicacao()
        {
            var suites = GetLogsInicioFimViagemRegularRequest(false).OrderBy(o => o.DataHoraEvento);

            foreach (var suite in suites)
            {
                if (suite.Atualizacao)
                    await PostPutReplicacao<LogInicioFimViagemRegular>(Api.PutLogInicioFimViagemRegularReplicacao(suite),
                        suite.IdLogDispositivo);
                else
                    await PostPutReplicacao<LogInicioFimViagemRegular>(Api.PostLogInicioFimViagemRegularReplicacao(suite),
                        suite.IdLogDispositivo);
            }
        }

        /// <summary>
        /// Reads regular trip rows under the lock and copies them into request objects, with isAntt
        /// choosing the ANTT or replication filter.
        /// </summary>
        private IEnumerable<InicioFimViagemRegularRequest> GetLogsInicioFimViagemRegularRequest(bool isAntt = true)
        {
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    var query =
                        realm.All<LogInicioFimViagemRegular>();

                    query = GetAnttReplicacaoQuery(query, isAntt);

                    // ToList forces the copy while the Realm instance is still open; returning the
                    // lazy sequence would read live objects after the using block disposed the
                    // Realm.
                    return query
                        .AsEnumerable()
                        .Select(logToSend => InicioFimViagemRegularRequest.Create(
                           logToSend.IdLogDispositivo,
                           logToSend.Atualizacao,
                           logToSend.CnpjServico,
                           logToSend.CodigoServico,
                           logToSend.PlacaVeiculo,
                           logToSend.IdentificacaoLinha,
                           logToSend.CPFMotorista,
                           logToSend.MatriculaMotorista,
                           logToSend.CodigoTipoViagem,
                           logToSend.DataHoraProgramado,
                           logToSend.TipoRegistroViagem,
                           logToSend.SentidoLinha,
                           logToSend.Latitude.ToString(),
                           logToSend.Longitude.ToString(),
                           logToSend.Pdop.ToString(),
                           logToSend.Imei,
                           logToSend.DataHoraEvento,
                           logToSend.GuidSessao,
                           logToSend.GuidViagem,
                           logToSend.NomeMotorista,
                           logToSend.ReplicacaoHabilitada,
                           logToSend.ExceptionType,
                           logToSend.ExceptionMessage,
                           logToSend.RespostaAnttCodigo,
                           logToSend.RespostaAnttMensagem,
                           logToSend.RespostaAnttId,
                           logToSend.RespostaAnttErros,
                           logToSend.DataHoraEnvioAntt,
                            logToSend.StackTrace))
                        .ToList();
                }
            }
        }
        #endregion

        #region InicioFimViagemFretamento
        /// <summary>
        /// Sends each charter trip start/end row not yet synced to ANTT, oldest event first.
        /// </summary>
        private async Task PostLogInicioFimViagemFretamento()
        {
            var suites = GetLogsInicioFimViagemFretamentoRequest().OrderBy(o => o.DataHoraEvento);

            foreach (var suite in suites)
            {
                await PostLog<LogInicioFimViagemFretamento>(_apiAntt.PostLogInicioFimViagemFretamento(_configuracaoAntt.TokenAntt, suite),
                    suite.IdLogDispositivo);
            }
        }

        /// <summary>
        /// Replicates charter trip rows, using Put or Post depending on whether the row was
        /// replicated before.
        /// </summary>
        private async Task PostPutLogInicioFimViagemFretamentoReplicacao()
        {
            var suites = GetLogsInicioFimViagemFretamentoRequest(false).OrderBy(o => o.DataHoraEvento);

            foreach (var suite in suites)
            {
                if (suite.Atualizacao)
                    await PostPutReplicacao<LogInicioFimViagemFretamento>(Api.PutLogInicioFimViagemFretamentoReplicacao(suite),
                        suite.IdLogDispositivo);
                else
                    await PostPutReplicacao<LogInicioFimViagemFretamento>(Api.PostLogInicioFimViagemFretamentoReplicacao(suite),
                        suite.IdLogDispositivo);
            }
        }

        /// <summary>
        /// Copies charter trip rows into request objects while the Realm is open; unlike the
        /// regular trip request it carries CodigoAutorizacao and no line or trip type fields.
        /// </summary>
        private IEnumerable<InicioFimViagemFretamentoRequest> GetLogsInicioFimViagemFretamentoRequest(bool isAntt = true)
        {
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    var query =
                        realm.All<LogInicioFimViagemFretamento>();

                    query = GetAnttReplicacaoQuery(query, isAntt);

                    return query
                        .AsEnumerable()
                        .Select(logToSend => InicioFimViagemFretamentoRequest.Create(
                           logToSend.IdLogDispositivo,
                           logToSend.Atualizacao,
                           logToSend.CnpjServico,
                           logToSend.PlacaVeiculo,
                           logToSend.CPFMotorista,
                           logToSend.MatriculaMotorista,
                           logToSend.TipoRegistroViagem,
                           logToSend.SentidoLinha,
                           logToSend.Latitude.ToString(),
                           logToSend.Longitude.ToString(),
                           logToSend.Pdop.ToString(),
                           logToSend.Imei,
                           logToSend.CodigoAutorizacao,
                           logToSend.DataHoraEvento,
                           logToSend.GuidSessao,
                           logToSend.NomeMotorista,
                           logToSend.ReplicacaoHabilitada,
                           logToSend.ExceptionType,
                           logToSend.ExceptionMessage,
                           logToSend.RespostaAnttCodigo,
                           logToSend.RespostaAnttMensagem,
                           logToSend.RespostaAnttId,
                           logToSend.RespostaAnttErros,
                           logToSend.DataHoraEnvioAntt,
                            logToSend.StackTrace))
                        .ToList();
                }
            }
        }
        #endregion

        #region ViagemEmbarque
        /// <summary>
        /// Sends each embarkation row with CanSync set and not yet synced to ANTT, oldest event
        /// first, including its tickets.
        /// </summary>
        private async Task PostLogViagemEmbarque()
        {
            var suites = PostLogViagemEmbarqueRequest().OrderBy(o => o.DataHoraEvento);

            foreach (var suite in suites)
            {
                await PostLog<LogViagemEmbarque>(_apiAntt.PostLogViagemEmbarque(_configuracaoAntt.TokenAntt, suite),
                    suite.IdLogDispositivo);
            }
        }

        /// <summary>
        /// Replicates embarkation rows, using Put for rows already replicated once and Post
        /// otherwise.
        /// </summary>
        private async Task PostLogViagemEmbarqueReplicacao()
        {
            var suites = PostLogViagemEmbarqueRequest(false).OrderBy(o => o.DataHoraEvento);

            foreach (var suite in suites)
            {
                if (suite.Atualizacao)
                    await PostPutReplicacao<LogViagemEmbarque>(Api.PutLogViagemEmbarqueReplicacao(suite),
                        suite.IdLogDispositivo);
                else
                    await PostPutReplicacao<LogViagemEmbarque>(Api.PostLogViagemEmbarqueReplicacao(suite),
                        suite.IdLogDispositivo);
            }
        }

        /// <summary>
        /// Builds embarkation requests only for rows with CanSync set, so rows without it are
        /// neither sent nor replicated and so are never deleted.
        /// </summary>
        private IEnumerable<ViagemEmbarqueRequest> PostLogViagemEmbarqueRequest(bool isAntt = true)
        {
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    // The CanSync filter is applied before GetAnttReplicacaoQuery, so both passes
                    // see the same subset.
                    var query =
                        realm.All<LogViagemEmbarque>()
                             .Where(w => w.CanSync);

                    query = GetAnttReplicacaoQuery(query, isAntt);

                    // Each ticket becomes a BilheteEmbarqueRequest with a fixed "1" as its second
                    // argument. It takes the session guid from the parent log and the trip guid
                    // from the ticket itself.
                    return query
                        .AsEnumerable()
                        .Select(logToSend => ViagemEmbarqueRequest.Create(
                            logToSend.IdLogDispositivo,
                            logToSend.Atualizacao,
                            logToSend.PlacaVeiculo,
                            logToSend.CnpjServico,
                            logToSend.CpfMotorista,
                            logToSend.Matricula,
                            logToSend.Latitude,
                            logToSend.Longitude,
                            logToSend.Pdop,
                            logToSend.Bilhetes
                                     .Select(
                                         bilhete =>
                                         BilheteEmbarqueRequest.Create(
                                             bilhete.CodigoAnttTipoEntrada, "1", bilhete.Serie,
                                             bilhete.NumBilheteEmbarque, bilhete.Linha, bilhete.DataViagem,
                                             bilhete.MotivoDesconto, bilhete.Tarifa, bilhete.PerDesconto,
                                             bilhete.CelularPassageiro, bilhete.Origem, bilhete.Destino,
                                             logToSend.GuidSessao, bilhete.GuidViagem)).ToList(),
                            logToSend.DataHoraEvento,
                            logToSend.Imei,
                            logToSend.GuidSessao,
                           logToSend.NomeMotorista,
                           logToSend.ReplicacaoHabilitada,
                           logToSend.ExceptionType,
                           logToSend.ExceptionMessage,
                           logToSend.RespostaAnttCodigo,
                           logToSend.RespostaAnttMensagem,
                           logToSend.RespostaAnttId,
                           logToSend.RespostaAnttErros,
                           logToSend.DataHoraEnvioAntt,
                            logToSend.StackTrace))
                        .ToList();


                }
            }
        }

        /// <summary>
        /// Removes fully synced embarkation rows together with their ticket rows; tickets are
        /// removed first because removing only the parent would leave them behind in Realm.
        /// </summary>
        private void DeleteLogViagemEmbarque()
        {
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    using (var transaction = realm.BeginWrite())
                    {
                        var query = realm.All<LogViagemEmbarque>().Where(w => w.SincronizadoAntt && w.SincronizadoReplicacao);

                        // With nothing to delete the transaction is disposed without a commit,
                        // which leaves the database unchanged.
                        if (query.Any())
                        {
                            // AsEnumerable loads the matching parents so their Bilhetes lists can
                            // be flattened before any parent is removed.
                            foreach (var item in query.AsEnumerable().SelectMany(s => s.Bilhetes))
                            {
                                realm.Remove(item);
                            }

                            realm.RemoveRange(query);
                            transaction.Commit();
                        }
                    }
                }
            }
        }
        #endregion

        #region VelocidadeTempoLocalizacao
        /// <summary>
        /// Sends each speed, time and location row not yet synced to ANTT, oldest event first.
        /// </summary>
        private async Task PostLogVelocidadeTempoLocalizacao()
        {
            var suites = GetLogVelocidadeTempoLocalizacaoRequest().OrderBy(o => o.DataHoraEvento);

            foreach (var suite in suites)
            {
                await PostLog<LogVelocidadeTempoLocalizacao>(_apiAntt.PostLogVelocidadeTempoLocalizacao(_configuracaoAntt.TokenAntt, suite),
                    suite.IdLogDispositivo);
            }
        }

        /// <summary>
        /// Replicates speed, time and location rows, choosing Put or Post from the row's
        /// Atualizacao flag.
        /// </summary>
        private async Task PostPutLogVelocidadeTempoLocalizacao()
        {
            var suites = GetLogVelocidadeTempoLocalizacaoRequest(false).OrderBy(o => o.DataHoraEvento);

            foreach (var suite in suites)
            {
                if (suite.Atualizacao)
                    await PostPutReplicacao<LogVelocidadeTempoLocalizacao>(Api.PutLogVelocidadeTempoLocalizacaoReplicacao(suite),
                        suite.IdLogDispositivo);
                else
                    await PostPutReplicacao<LogVelocidadeTempoLocalizacao>(Api.PostLogVelocidadeTempoLocalizacaoReplicacao(suite),
                        suite.IdLogDispositivo);
            }
        }

        /// <summary>
        /// Copies speed, time and location rows into requests; here Latitude and Longitude are
        /// passed as values while only Pdop is converted to text.
        /// </summary>
        private IEnumerable<VelocidadeTempoLocalizacaoRequest> GetLogVelocidadeTempoLocalizacaoRequest(bool isAntt = true)
        {
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    var query = realm.All<LogVelocidadeTempoLocalizacao>();

                    query = GetAnttReplicacaoQuery(query, isAntt);

                    return query
                        .AsEnumerable()
                        .Select(logToSend => VelocidadeTempoLocalizacaoRequest.Create(
                            logToSend.IdLogDispositivo,
                            logToSend.VelocidadeAtual,
                            logToSend.DistanciaPercorrida,
                            logToSend.SituacaoIgnicaoMotor,
                            logToSend.Atualizacao,
                            logToSend.CnpjServico,
                            logToSend.PlacaVeiculo,
                            logToSend.CPFMotorista,
                               logToSend.MatriculaMotorista,
                            logToSend.Latitude,
                            logToSend.Longitude,
                            logToSend.Pdop.ToString(),
                            logToSend.Imei,
                            logToSend.DataHoraEvento,
                            logToSend.GuidSessao,
                           logToSend.NomeMotorista,
                           logToSend.ReplicacaoHabilitada,
                           logToSend.ExceptionType,
                           logToSend.ExceptionMessage,
                           logToSend.RespostaAnttCodigo,
                           logToSend.RespostaAnttMensagem,
                           logToSend.RespostaAnttId,
                           logToSend.RespostaAnttErros,
                           logToSend.DataHoraEnvioAntt,
                            logToSend.StackTrace))
                        .ToList();
                }
            }
        }
        #endregion

        #region DetectorParada
        /// <summary>
        /// Sends each stop detector row not yet synced to ANTT, oldest event first.
        /// </summary>
        private async Task PostLogDetectorParada()
        {
            var suites = GetLogDetectorParada().OrderBy(o => o.DataHoraEvento);

            foreach (var suite in suites)
            {
                await PostLog<LogDetectorParada>(_apiAntt.PostLogDetectorParada(_configuracaoAntt.TokenAntt, suite),
                    suite.IdLogDispositivo);
            }
        }

        /// <summary>
        /// Replicates stop detector rows, choosing Put or Post from the row's Atualizacao flag.
        /// </summary>
        private async Task PostPutLogDetectorParadaReplicacao()
        {
            var suites = GetLogDetectorParada(false).OrderBy(o => o.DataHoraEvento);

            foreach (var suite in suites)
            {
                if (suite.Atualizacao)
                    await PostPutReplicacao<LogDetectorParada>(Api.PutLogDetectorParadaReplicacao(suite),
                        suite.IdLogDispositivo);
                else
                    await PostPutReplicacao<LogDetectorParada>(Api.PostLogDetectorParadaReplicacao(suite),
                        suite.IdLogDispositivo);
            }
        }

        /// <summary>
        /// Copies stop detector rows, including the stop reason code, into request objects while
        /// the Realm is open.
        /// </summary>
        private IEnumerable<DetectorParadaRequest> GetLogDetectorParada(bool isAntt = true)
        {
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    var query = realm.All<LogDetectorParada>();

                    query = GetAnttReplicacaoQuery(query, isAntt);

                    return query
                        .AsEnumerable()
                        .Select(log => DetectorParadaRequest.Create
                            (
                            log.IdLogDispositivo,
                            log.CodigoMotivoParada,
                            log.Atualizacao,
                            log.CnpjServico,
                            log.PlacaVeiculo,
                            log.CPFMotorista,
                            log.MatriculaMotorista,
                            log.Latitude,
                            log.Longitude,
                            log.Pdop.ToString(),
                            log.DataHoraEvento,
                            log.Imei,
                            log.GuidSessao,
                           log.NomeMotorista,
                           log.ReplicacaoHabilitada,
                           log.ExceptionType,
                           log.ExceptionMessage,
                           log.RespostaAnttCodigo,
                           log.RespostaAnttMensagem,
                           log.RespostaAnttId,
                           log.RespostaAnttErros,
                           log.DataHoraEnvioAntt,
                            log.StackTrace))
                        .ToList();
                }
            }
        }
        #endregion

        #region JornadaTrabalhoMotorista
        /// <summary>
        /// Sends each driver workday row not yet synced to ANTT, oldest event first.
        /// </summary>
        private async Task PostLogJornadaTrabalhoMotorista()
        {
            var suites = GetJornadaTrabalhoMotoristaRequest().OrderBy(o => o.DataHoraEvento);

            foreach (var suite in suites)
            {
                await PostLog<LogJornadaTrabalhoMotorista>(_apiAntt.PostLogJornadaTrabalhoMotorista(_configuracaoAntt.TokenAntt, suite),
                    suite.IdLogDispositivo);
            }
        }

        /// <summary>
        /// Replicates driver workday rows, choosing Put or Post from the row's Atualizacao flag.
        /// </summary>
        private async Task PostPutLogJornadaTrabalhoMotoristaReplicacao()
        {
            var suites = GetJornadaTrabalhoMotoristaRequest(false).OrderBy(o => o.DataHoraEvento);

            foreach (var suite in suites)
            {
                if (suite.Atualizacao)
                    await PostPutReplicacao<LogJornadaTrabalhoMotorista>(Api.PutLogJornadaTrabalhoMotoristaReplicacao(suite),
                        suite.IdLogDispositivo);
                else
                    await PostPutReplicacao<LogJornadaTrabalhoMotorista>(Api.PostLogJornadaTrabalhoMotoristaReplicacao(suite),
                        suite.IdLogDispositivo);
            }
        }

        /// <summary>
        /// Copies driver workday rows into requests; the plate comes from the current session's
        /// vehicle, not from the row, so a row recorded on another vehicle is sent with the current
        /// plate, and a session with no vehicle makes this throw.
        /// </summary>
        private IEnumerable<JornadaTrabalhoMotoristaRequest> GetJornadaTrabalhoMotoristaRequest(bool isAntt = true)
        {
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    var query = realm.All<LogJornadaTrabalhoMotorista>();

                    query = GetAnttReplicacaoQuery(query, isAntt);

                    return query
                        .AsEnumerable()
                        .Select(logToSend => JornadaTrabalhoMotoristaRequest.Create(
                            logToSend.IdLogDispositivo,
                            logToSend.Atualizacao,
                            logToSend.CnpjServico,
                            _sessionService.Veiculo.Placa,
                            logToSend.CodigoServico,
                            logToSend.CPFMotorista,
                            logToSend.TipoRegistroEvento,
                            logToSend.Latitude.ToString(),
                            logToSend.Longitude.ToString(),
                            logToSend.Pdop.ToString(),
                            logToSend.DataHoraEvento,
                            logToSend.Imei,
                            logToSend.GuidSessao,
                            logToSend.NomeMotorista,
                            logToSend.ReplicacaoHabilitada,
                            logToSend.ExceptionType,
                            logToSend.ExceptionMessage,
                            logToSend.RespostaAnttCodigo,
                            logToSend.RespostaAnttMensagem,
                            logToSend.RespostaAnttId,
                            logToSend.RespostaAnttErros,
                            logToSend.DataHoraEnvioAntt,
                            logToSend.StackTrace))
                        .ToList();


                }
            }
        }
        #endregion
        #endregion
    }

}
