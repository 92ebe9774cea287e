/*
 * Writes each kind of trip log (boarding tickets, stops, charter and regular trip start/end,
 * driver workday, and a periodic speed and location log) into the Realm database. Each record is
 * stamped with the session's driver, vehicle and GUID and the last known location. Every write
 * takes the same lock and one transaction, and most writers then ask the sync service to send logs
 * at once. A trip start saves its location to local storage as JSON and starts a one-minute timer
 * of speed logs; a trip end stops the timer and clears the saved state. The constructor reads that
 * state back so that a trip in progress resumes its speed logging.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Collections.Generic;
using Xamarin.Forms;
using Plugin.Battery;
using Plugin.Battery.Abstractions;

namespace Dalnolia.Mobile.Triip
{
    public class LogAnttService : BaseService, ILogAnttService, ILogsANTTMonitriipSharedService
    {
        /// <summary>
        /// Injected collaborators. The session service supplies driver, vehicle, CNPJ, GUIDs and
        /// trip state for every log.
        /// </summary>
        private readonly ISessionService _sessionService;
        private readonly IDeviceIdService _deviceIdService;
        private readonly ILocationService _locationService;
        private readonly ILocalStorageService _localStorageService;
        private readonly IRequestSyncService _requestSyncService;

        /// <summary>
        /// Local-storage keys for the saved trip state. Renaming them makes values saved under the
        /// old keys unreadable after an update.
        /// </summary>
        private const string LocalizacaoInicialKey = "localizacao_inicial_key";
        private const string LogBilheteEmbarqueInicialKey = "log_bilhete_embarque_inicial_key";

        /// <summary>
        /// In-memory copies of the JSON held under the two keys. SaveObject and FinalizarLogs keep
        /// both in step, and null means nothing is saved.
        /// </summary>
        private LocalizacaoInicial _localizacaoInicial;
        private LogBilheteEmbarqueInicial _logBilheteEmbarqueInicial;

        /// <summary>
        /// Null until the first trip start, then reused for every later trip.
        /// </summary>
        private Timer _timer;

        public LogAnttService(
            ISessionService sessionService,
            IDeviceIdService deviceIdService,
            ILocationService locationService,
            ILocalStorageService localStorageService,
            IRequestSyncService requestSyncService)
        {
            _sessionService = sessionService;
            _deviceIdService = deviceIdService;
            _locationService = locationService;
            _localStorageService = localStorageService;
            _requestSyncService = requestSyncService;

            // Restores state left by an earlier run of the app. A missing or empty stored value
            // gives null.
            _localizacaoInicial = GetObject<LocalizacaoInicial>(LocalizacaoInicialKey);
            _logBilheteEmbarqueInicial = GetObject<LogBilheteEmbarqueInicial>(LogBilheteEmbarqueInicialKey);

            // The speed log resumes only for a trip in progress whose start location was saved (a
            // trip marked in progress before its start record has none yet).
            if (_sessionService.IsViagemEmAndamento && _localizacaoInicial != null)
            {
                // Distances in later speed logs are measured from the restored start point, not
                // from the current position.
                _locationService.SetStartPoint(_localizacaoInicial.Lat, _localizacaoInicial.Lon);
                IniciarLogVelocidadeTempoLocalizacao();
            }
        }

        /// <summary>
        /// Adds boarded tickets to, or removes alighted tickets from, the single open boarding log,
        /// then requests a sync. The log stays open until AtivarLogBilhetes marks it syncable.
        /// </summary>
        public async Task SaveLogBilheteEmbarqueAsync(string[] bilhetesId, TipoBilhete tipoBilhete, AnttTipoEntrada tipoEntrada)
        {
            lock (__lockObj)
            {
                // Read inside the lock. It is used only if a new boarding log has to be created.
                LocationResult localizacao = _locationService.GetLastKnownLocationResult();

                using (var realm = GetRealmInstance())
                {
                    using (var transaction = realm.BeginWrite())
                    {
                        // The open log is the one not yet syncable. Once AtivarLogBilhetes has set
                        // CanSync on all of them, this finds none and a new one is started.
                        var logViagem = realm.All<LogViagemEmbarque>().FirstOrDefault(w => w.CanSync == false);
                        var cnpj = default(string);

                        if (logViagem == null)
                        {
                            cnpj = _sessionService.CnpjOperacaoEmpresa;

                            logViagem = new LogViagemEmbarque
                            {
                                Latitude = localizacao.Lat,
                                Longitude = localizacao.Lon,
                                GuidSessao = _sessionService.GuidSessao,
                                Pdop = localizacao.LastKnownPDOP,
                                CanSync = false,
                                CnpjServico = cnpj,
                                Imei = _deviceIdService.DeviceId,
                                PlacaVeiculo = _sessionService.Veiculo.Placa,
                                CpfMotorista = _sessionService.Motorista.Cpf,
                                Matricula = _sessionService.Motorista.Matricula,
                                NomeMotorista = _sessionService.Motorista.Nome,
                            };

                            // Later boarding logs of the same trip reuse the first log's saved
                            // position and time. The first one stores its own as the saved values,
                            // both in memory and in storage.
                            if (_logBilheteEmbarqueInicial != null)
                            {
                                logViagem.Latitude = _logBilheteEmbarqueInicial.Lat;
                                logViagem.Longitude = _logBilheteEmbarqueInicial.Lon;
                                logViagem.DataHoraEvento = _logBilheteEmbarqueInicial.DataEvento;
                            }
                            else
                            {                                
                                SaveObject(ref _logBilheteEmbarqueInicial, LogBilheteEmbarqueInicialKey, new LogBilheteEmbarqueInicial()
                                {
                                    DataEvento = logViagem.DataHoraEvento,
                                    Lat = logViagem.Latitude,
                                    Lon = logViagem.Longitude,
                                });
                            }
                        }

                        switch (tipoBilhete)
                        {
                            case TipoBilhete.Embarque:
                                {
                                    foreach (var bilheteId in bilhetesId)
                                    {
                                        var bilhete = realm.Find<Bilhete>(bilheteId);
                                        // Drops the last two characters of the ticket's line, so
                                        // "1234501" gives "12345". Each id must exist, because
                                        // Find returns null otherwise, and Linha must have at
                                        // least two characters.
                                        var codigoAntt = bilhete.Linha.Substring(0, bilhete.Linha.Length - 2);
                                        // Tickets of a line in execution belong to that trip; any other
                                        // line's belong to the trip in edit (the session's services and GUID).
                                        var viagem = _sessionService.ViagemEmExecucao?.FirstOrDefault(w => w.CodigoAntt == codigoAntt) ??
                                            new ViagemEmExecucao()
                                            {
                                                Servicos = _sessionService.ServicosCodigo,
                                                DataHoraViagem = _sessionService.DataHoraViagem,
                                                GuidViagem = _sessionService.GuidViagemEmEdicao
                                            };

                                        // Only the first service code of the trip is recorded on
                                        // the ticket.
                                        var servico = viagem.Servicos.FirstOrDefault();

                                        logViagem.Bilhetes.Add(new LogBilheteEmbarque
                                        {
                                            Id = bilhete.Codigo,
                                            CodigoAnttTipoEntrada = (int)tipoEntrada,
                                            CodigoServico = servico,
                                            CelularPassageiro = bilhete.CelularPassageiro,
                                            DataViagem = viagem.DataHoraViagem,
                                            Destino = bilhete.Destino,
                                            Linha = bilhete.Linha,
                                            MotivoDesconto = bilhete.MotivoDesconto,
                                            NumBilheteEmbarque = bilhete.NumBilheteEmbarque,
                                            Origem = bilhete.Origem,
                                            PerDesconto = bilhete.PerDesconto,
                                            Serie = bilhete.NumSerie,
                                            Tarifa = bilhete.Tarifa,
                                            GuidViagem = viagem.GuidViagem
                                        });

                                        // Adds the open log, or updates it if it is already
                                        // stored, inside the loop. New tickets are therefore
                                        // persisted with it.
                                        realm.Add(logViagem, true);
                                    }

                                }
                                break;
                            case TipoBilhete.Desembarque:
                                {
                                    // Removing ticket logs from the list while enumerating a
                                    // copy of its filtered view.
                                    foreach (var log in logViagem.Bilhetes.Where(w => bilhetesId.Contains(w.Id)).ToList())
                                    {
                                        logViagem.Bilhetes.Remove(log);
                                        // Deletes the ticket record itself, not only its link from
                                        // the parent log.
                                        realm.Remove(log);
                                    }
                                }
                                break;
                        }

                        // None of the changes are stored until this commit.
                        transaction.Commit();
                    }
                }
            }

            // Called after the lock is released, so the sync request does not hold up other
            // writers.
            ExecuteSyncNow();
        }

        /// <summary>
        /// Records one stop event with the given reason code at the last known location and
        /// requests a sync. There is no link to a trip GUID.
        /// </summary>
        public async Task SaveLogDetectorParada(CodigoMotivoParada motivoParada)
        {
            lock (__lockObj)
            {
                LocationResult localizacao = _locationService.GetLastKnownLocationResult();

                using (var realm = GetRealmInstance())
                {
                    using (var transaction = realm.BeginWrite())
                    {
                        var cnpj = _sessionService.CnpjOperacaoEmpresa;

                        var logDetectorParada = new LogDetectorParada();
                        logDetectorParada.NomeMotorista = _sessionService.Motorista.Nome;
                        logDetectorParada.CPFMotorista = _sessionService.Motorista.Cpf;
                        logDetectorParada.Imei = _deviceIdService.DeviceId;
                        logDetectorParada.MatriculaMotorista = _sessionService.Motorista.Matricula;
                        logDetectorParada.PlacaVeiculo = _sessionService.Veiculo.Placa;
                        // The enum is stored as its integer value.
                        logDetectorParada.CodigoMotivoParada = (int)motivoParada;
                        logDetectorParada.CnpjServico = cnpj;
                        logDetectorParada.Latitude = localizacao.Lat;
                        logDetectorParada.Longitude = localizacao.Lon;
                        logDetectorParada.Pdop = localizacao.LastKnownPDOP;
                        logDetectorParada.GuidSessao = _sessionService.GuidSessao;
                        logDetectorParada.SincronizadoAntt = false;
                        logDetectorParada.SincronizadoReplicacao = false;
                        logDetectorParada.RespostaAnttId = "";
                        logDetectorParada.RespostaAnttMensagem = "";

                        realm.Add(logDetectorParada, false);
                        transaction.Commit();
                    }
                }
            }

            ExecuteSyncNow();
        }

        /// <summary>
        /// Writes one charter start or end log and requests a sync. A start also begins the
        /// one-minute speed logging.
        /// </summary>
        public async Task SaveLogInicioFimViagemFretamentoAsync(TipoRegistroViagem tipoRegistroViagem, VeiculoWrapper veiculo)
        {
            // Done before the end log is written, so no further speed log follows the end record
            // and the saved start state is gone.
            if (tipoRegistroViagem == TipoRegistroViagem.Fim)
                FinalizarLogs();

            // Read before the lock. The same position is used for the log and, on a start, for the
            // saved start point.
            LocationResult localizacao = _locationService.GetLastKnownLocationResult();

            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    using (var transaction = realm.BeginWrite())
                    {
                        var cnpj = _sessionService.CnpjOperacaoEmpresa;

                        var log = new LogInicioFimViagemFretamento();
                        log.NomeMotorista = _sessionService.Motorista.Nome;
                        log.CPFMotorista = _sessionService.Motorista.Cpf;
                        log.CodigoAutorizacao = _sessionService.CodigoAutorizacao;
                        log.Imei = _deviceIdService.DeviceId;
                        log.MatriculaMotorista = _sessionService.Motorista.Matricula;
                        log.PlacaVeiculo = veiculo.Placa;
                        log.CnpjServico = cnpj;
                        log.Latitude = localizacao.Lat;
                        log.Longitude = localizacao.Lon;
                        log.Pdop = localizacao.LastKnownPDOP;
                        // The session must have a direction set, because .Value on an empty
                        // nullable throws.
                        log.SentidoLinha = _sessionService.SentidoLinha.Value;
                        log.GuidSessao = _sessionService.GuidSessao;
                        log.SincronizadoAntt = false;
                        log.SincronizadoReplicacao = false;
                        log.TipoRegistroViagem = (int)tipoRegistroViagem;
                        log.RespostaAnttId = "";
                        log.RespostaAnttMensagem = "";

                        realm.Add(log, false);
                        transaction.Commit();
                    }
                }
            }

            // Runs only after the commit, so the timer never logs a trip whose start record failed
            // to save.
            if (tipoRegistroViagem == TipoRegistroViagem.Inicio)
            {
                SetLocalizacaoInicial(localizacao.Lat, localizacao.Lon);
                _locationService.SetStartPoint(localizacao.Lat, localizacao.Lon);
                IniciarLogVelocidadeTempoLocalizacao();
            }

            ExecuteSyncNow();
        }

        /// <summary>
        /// Writes the same per-service start or end logs as SaveLogInicioFimViagemRegularAsync. It
        /// does not stop or start the timer, save a start location or request a sync.
        /// </summary>
        public async Task SavePartialLogInicioFimViagemRegularAsync(TipoRegistroViagem tipoRegistroViagem, VeiculoWrapper veiculo, params ViagemEmExecucao[] viagensEmExeucao)
        {
            LocationResult localizacao = _locationService.GetLastKnownLocationResult();

            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    using (var transaction = realm.BeginWrite())
                    {
                        // One log per trip, schedule and service type. Two schedules with two
                        // service types each give four logs. An empty argument list commits
                        // nothing.
                        foreach (var viagem in viagensEmExeucao)
                        {
                            foreach (var programacaoId in viagem.Programacoes)
                            {
                                var programacao = realm.Find<Programacao>(programacaoId);
                                var cnpj = programacao.Servico.Linha.Cnpj;

                                foreach (var tipoServico in programacao.Servico.TiposServico)
                                {
                                    var log = new LogInicioFimViagemRegular();

                                    log.NomeMotorista = _sessionService.Motorista.Nome;
                                    log.CodigoTipoViagem = viagem.TipoViagem;
                                    log.DataHoraProgramado = viagem.DataHoraViagem;
                                    log.CPFMotorista = _sessionService.Motorista.Cpf;
                                    log.CodigoServico = programacao.Servico.Codigo;
                                    log.IdentificacaoLinha = $"{programacao.Servico.Linha.CodigoAntt}{tipoServico.Codigo}".PadLeft(8, '0');
                                    log.Imei = _deviceIdService.DeviceId;
                                    log.MatriculaMotorista = _sessionService.Motorista.Matricula;
                                    log.PlacaVeiculo = veiculo.Placa;
                                    log.IdentificadorVeiculo = veiculo.Identificador;
                                    log.CnpjServico = cnpj;
                                    log.Latitude = localizacao.Lat;
                                    log.Longitude = localizacao.Lon;
                                    log.Pdop = localizacao.LastKnownPDOP;
                                    log.SentidoLinha = programacao.Sentido;
                                    log.GuidSessao = _sessionService.GuidSessao;
                                    log.GuidViagem = viagem.GuidViagem;
                                    log.SincronizadoAntt = false;
                                    log.SincronizadoReplicacao = false;
                                    log.TipoRegistroViagem = (int)tipoRegistroViagem;
                                    log.RespostaAnttId = "";
                                    log.RespostaAnttMensagem = "";

                                    realm.Add(log, false);
                                }
                            }
                        }

                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Writes regular-line start or end logs for every given trip, requests a sync, and on a
        /// start begins the periodic speed logging from the current position.
        /// </summary>
        public async Task SaveLogInicioFimViagemRegularAsync(TipoRegistroViagem tipoRegistroViagem, VeiculoWrapper veiculo, params ViagemEmExecucao[] viagensEmExeucao)
        {
            LocationResult localizacao = _locationService.GetLastKnownLocationResult();

            // Stops the timer and clears the saved start state before the end logs are written.
            if (tipoRegistroViagem == TipoRegistroViagem.Fim)
                FinalizarLogs();

            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    using (var transaction = realm.BeginWrite())
                    {
                        foreach(var viagem in viagensEmExeucao)
                        {
                            foreach(var programacaoId in viagem.Programacoes)
                            {
                                // Every schedule id must exist, because its service and line are
                                // read straight away.
                                var programacao = realm.Find<Programacao>(programacaoId);
                                var cnpj = programacao.Servico.Linha.Cnpj;

                                foreach (var tipoServico in programacao.Servico.TiposServico)
                                {
                                    var log = new LogInicioFimViagemRegular();

                                    log.NomeMotorista = _sessionService.Motorista.Nome;
                                    log.CodigoTipoViagem = viagem.TipoViagem;
                                    log.DataHoraProgramado = viagem.DataHoraViagem;
                                    log.CPFMotorista = _sessionService.Motorista.Cpf;
                                    log.CodigoServico = programacao.Servico.Codigo;
                                    // Line code plus service-type code, left-padded with zeros to
                                    // eight characters, so "12345" and "01" give "01234501".
                                    // Longer values are not cut.
                                    log.IdentificacaoLinha = $"{programacao.Servico.Linha.CodigoAntt}{tipoServico.Codigo}".PadLeft(8, '0');
                                    log.Imei = _deviceIdService.DeviceId;
                                    log.MatriculaMotorista = _sessionService.Motorista.Matricula;
                                    log.PlacaVeiculo = veiculo.Placa;
                                    log.IdentificadorVeiculo = veiculo.Identificador;
                                    log.CnpjServico = cnpj;
                                    log.Latitude = localizacao.Lat;
                                    log.Longitude = localizacao.Lon;
                                    log.Pdop = localizacao.LastKnownPDOP;
                                    log.SentidoLinha = programacao.Sentido;
                                    log.GuidSessao = _sessionService.GuidSessao;
                                    log.GuidViagem = viagem.GuidViagem;
                                    log.SincronizadoAntt = false;
                                    log.SincronizadoReplicacao = false;
                                    log.TipoRegistroViagem = (int)tipoRegistroViagem;
                                    log.RespostaAnttId = "";
                                    log.RespostaAnttMensagem = "";

                                    realm.Add(log, false);
                                }
                            }
                        }

                        transaction.Commit();
                    }
                }

                // Here the sync request is made while the lock is still held.
                ExecuteSyncNow();
            }

            // The start actions follow the commit and the sync request.
            if (tipoRegistroViagem == TipoRegistroViagem.Inicio)
            {
                SetLocalizacaoInicial(localizacao.Lat, localizacao.Lon);
                _locationService.SetStartPoint(localizacao.Lat, localizacao.Lon);
                IniciarLogVelocidadeTempoLocalizacao();
            }
        }
        /// <summary>
        /// Writes a driver workday start or end log for the given driver and requests a sync.
        /// </summary>
        public async Task SaveLogJornadaTrabalhoMotoristaAsync(TipoRegistroEvento tipoRegistroEvento, MotoristaWrapper motorista)
        {
            LocationResult localizacao = _locationService.GetLastKnownLocationResult();
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    using (var transaction = realm.BeginWrite())
                    {
                        var cnpj = _sessionService.CnpjOperacaoEmpresa;

                        var log = new LogJornadaTrabalhoMotorista();
                        log.NomeMotorista = motorista.Nome;
                        log.CPFMotorista = motorista.Cpf;
                        log.Imei = _deviceIdService.DeviceId;
                        log.CnpjServico = cnpj;
                        log.Latitude = localizacao.Lat;
                        log.Longitude = localizacao.Lon;
                        // The event time comes from the session's start or end time, not from the
                        // current clock.
                        log.DataHoraEvento = tipoRegistroEvento == TipoRegistroEvento.Inicio ? _sessionService.HoraInicioSessao : _sessionService.HoraFimSessao;
                        log.TipoRegistroEvento = (int)tipoRegistroEvento;
                        log.CodigoServico = "0";
                        log.Pdop = localizacao.LastKnownPDOP;
                        log.GuidSessao = _sessionService.GuidSessao;
                        log.SincronizadoAntt = false;
                        log.SincronizadoReplicacao = false;
                        log.RespostaAnttId = "";
                        log.RespostaAnttMensagem = "";

                        realm.Add(log, false);
                        transaction.Commit();
                    }
                }
            }

            ExecuteSyncNow();
        }

        /// <summary>
        /// Marks every boarding log as syncable, already synced ones included. The next ticket
        /// saved then opens a new boarding log. No sync is requested here.
        /// </summary>
        public void AtivarLogBilhetes()
        {
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    using (var transaction = realm.BeginWrite())
                    {
                        foreach (var log in realm.All<LogViagemEmbarque>())
                        {
                            log.CanSync = true;
                            // Updates the existing record, because the second argument allows
                            // replacing an object that is already stored.
                            realm.Add(log, true);
                        }

                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Ends the workday of the session's current driver.
        /// </summary>
        public async Task LogFimJornadaMotorista()
        {
            await SaveLogJornadaTrabalhoMotoristaAsync(TipoRegistroEvento.Fim, _sessionService.Motorista);
        }

        /// <summary>
        /// Creates the timer only once. A later trip restarts the same instance, so the Elapsed
        /// handler is never attached twice.
        /// </summary>
        private void IniciarLogVelocidadeTempoLocalizacao()
        {
            if (_timer == null)
            {
                _timer = new Timer(TimeSpan.FromMinutes(1).TotalMilliseconds);
                // System.Timers.Timer raises Elapsed on a pool thread, and the save is moved to
                // the main thread. AutoReset defaults to true, so it repeats each minute until
                // stopped.
                _timer.Elapsed += (sender, e) => Device.BeginInvokeOnMainThread(async () => await SaveLogVelocidadeTempoLocalizacao());
            }
            _timer.Start();
        }

        /// <summary>
        /// Stops periodic logging and forgets both saved trip states, in storage and in memory.
        /// Stored nulls read back as absent in GetObject.
        /// </summary>
        private void FinalizarLogs()
        {
            _timer?.Stop();
            _localStorageService[LocalizacaoInicialKey] = null;
            _localStorageService[LogBilheteEmbarqueInicialKey] = null;
            _localizacaoInicial = null;
            _logBilheteEmbarqueInicial = null;
        }

        /// <summary>
        /// One periodic sample: distance from the start point, current speed, and a 0/1 ignition
        /// flag, each followed by a sync request.
        /// </summary>
        private async Task SaveLogVelocidadeTempoLocalizacao()
        {
            LocationResult localizacao = _locationService.GetLastKnownLocationResult();
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    using (var transaction = realm.BeginWrite())
                    {
                        var cnpj = _sessionService.CnpjOperacaoEmpresa;

                        var logVelocidade = new LogVelocidadeTempoLocalizacao();
                        logVelocidade.CPFMotorista = _sessionService.Motorista.Cpf;
                        logVelocidade.NomeMotorista = _sessionService.Motorista.Nome;
                        logVelocidade.Imei = _deviceIdService.DeviceId;
                        logVelocidade.DistanciaPercorrida = localizacao.DistanceFromStartPoint;
                        // Uses battery charging as the ignition state: charging gives 1, any other
                        // status gives 0.
                        logVelocidade.SituacaoIgnicaoMotor = Convert.ToInt16(CrossBattery.Current.Status == BatteryStatus.Charging);
                        logVelocidade.VelocidadeAtual = localizacao.Speed;
                        logVelocidade.MatriculaMotorista = _sessionService.Motorista.Matricula;
                        logVelocidade.PlacaVeiculo = _sessionService.Veiculo.Placa;
                        logVelocidade.CnpjServico = cnpj;
                        logVelocidade.Latitude = localizacao.Lat;
                        logVelocidade.Longitude = localizacao.Lon;
                        logVelocidade.Pdop = localizacao.LastKnownPDOP;
                        logVelocidade.GuidSessao = _sessionService.GuidSessao;
                        logVelocidade.SincronizadoAntt = false;
                        logVelocidade.SincronizadoReplicacao = false;
                        logVelocidade.RespostaAnttId = "";
                        logVelocidade.RespostaAnttMensagem = "";

                        realm.Add(logVelocidade, false);
                        transaction.Commit();
                    }
                }
            }

            ExecuteSyncNow();
        }

        private void SetLocalizacaoInicial(double lat, double lon)
        {
            SaveObject(ref _localizacaoInicial, LocalizacaoInicialKey, new LocalizacaoInicial { Lat = lat, Lon = lon });
        }

        /// <summary>
        /// Updates the field through ref and writes the same object as JSON, so memory and storage
        /// agree.
        /// </summary>
        private void SaveObject<T>(ref T prop, string key, T obj)
        {
            prop = obj;
            _localStorageService[key] = JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Returns default(T), which is null for these classes, when nothing or an empty string is
        /// stored under the key.
        /// </summary>
        private T GetObject<T>(string key)
        {
            var json = _localStorageService[key];

            if (string.IsNullOrEmpty(json))
                return default(T);

            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Asks for an immediate sync of the logs category only.
        /// </summary>
        private void ExecuteSyncNow()
        {
            _requestSyncService.ExecuteNow(RequestSyncType.Logs);
        }
    }
}
