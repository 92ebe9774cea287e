/*
 * Downloads an operation's configuration, vehicles, drivers and schedule data from the server,
 * mirrors them into the local Realm database, then answers feature questions from that stored
 * copy. Each Load step clears its table and adds the server's rows only when the response is
 * non-null, so a null reply keeps the previous data. LoadConfiguracoesFromServer chains the steps
 * inside one write transaction, so later steps read applications and the CNPJ that earlier steps
 * wrote, and it commits only if every step succeeds. Most requests send the session's access token
 * and app type, which the constructor sets. The Mapping region converts server results to Realm
 * objects and Realm objects to wrappers.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Task = System.Threading.Tasks.Task;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Helpers;
using Newtonsoft.Json;
using static Dalnolia.Mobile.OpAssist.Shared.Constants;

namespace Dalnolia.Mobile.Configuracao
{
    public class ConfiguracaoService : BaseService, IConfiguracaoService
    {
        #region Private Members

        private readonly IOpAssistUserSessionService _userSessionService;
        private readonly IDownloadChatSharedService _chatSharedService;
        private readonly IDownloadMonitriipSharedService _monitriipSharedService;
        private readonly IDownloadApontamentoSharedService _downloadApontamentoSharedService;
        private readonly IDownloadSetorSharedService _setorSharedService;
        private readonly IOpAssistTypeService _opAssistTypeService;
        private readonly IAnalyticsService _analyticsService;

        /// <summary>
        /// Recomputed on every read: strips dots, slashes and dashes from the session CNPJ, so
        /// "12.345.678/0001-90" becomes "12345678000190". This digits-only form is what the device,
        /// vehicle, driver, schedule and contingency requests send.
        /// </summary>
        private string _cnpj => Regex.Replace(_userSessionService.CnpjEmpresa, "[\\.\\/\\-]", string.Empty);

        #endregion

        #region Constructor

        public ConfiguracaoService(IOpAssistUserSessionService userSessionService,
            IDeviceIdService deviceIdService,
            IDownloadChatSharedService chatSharedService,
            IDownloadMonitriipSharedService monitriipSharedService,
            IDownloadApontamentoSharedService downloadApontamentoSharedService,
            IDownloadSetorSharedService setorSharedService,
            IOpAssistTypeService opAssistTypeService,
            IAnalyticsService analyticsService)
            : base(userSessionService.IpPorta)
        {
            _userSessionService = userSessionService;
            _chatSharedService = chatSharedService;
            _monitriipSharedService = monitriipSharedService;
            _downloadApontamentoSharedService = downloadApontamentoSharedService;
            _setorSharedService = setorSharedService;
            _opAssistTypeService = opAssistTypeService;
            _analyticsService = analyticsService;

            // Device id and app type (StandAlone unless the AVL made it Full) are written into the
            // session here, before any call, because every request below sends the session's AppType.
            _userSessionService.SetDeviceId(deviceIdService.HashId);
            _userSessionService.SetAppType(_userSessionService.AppType ?? "StandAlone");
        }

        #endregion

        #region Check Server

        /// <inheritdoc />
        public async Task<IEnumerable<StatusServerResult>> CheckServerCommunicationAsync()
        {
            // Returns the server's per-service status list as the API returns it, with no
            // filtering.
            return await Api.TestServerAsync(_userSessionService.AccessToken, _userSessionService.AppType);
        }

        #endregion

        #region Register Notification

        /// <summary>
        /// Sends the push token currently held by the session; a later change to that token needs
        /// another call.
        /// </summary>
        public async Task RegisterTokenPushOnServer()
        {
            await Api.RegisterTokenPushAsync(_userSessionService.AccessToken, _userSessionService.AppType,
                                             new TokenPushRequest { TokenPush = _userSessionService.TokenPush });
        }

        /// <summary>
        /// Sends the digits-only CNPJ, so the session's CnpjEmpresa must already be set when this
        /// runs.
        /// </summary>
        public async Task RegisterDeviceOnServer()
        {
            await Api.RegisterDeviceAsync(_userSessionService.AccessToken, _userSessionService.AppType,
                                            new DeviceRegisterRequest { CnpjEmpresa = _cnpj });
        }


        #endregion

        #region Load Configuracoes

        /// <summary>
        /// Full download. All Realm writes share one transaction and are kept only when the commit
        /// at the end is reached. Work done on the server, such as registering the device, is not
        /// undone when a later step fails.
        /// </summary>
        public async Task LoadConfiguracoesFromServer()
        {
            // Set to the current step's message before each awaited call, so the catch block can
            // name the step that failed.
            var errorMessage = string.Empty;

            try
            {
                using (var realm = GetRealmInstance())
                {
                    using (var tran = realm.BeginWrite())
                    {
                        // Quando o AVL Data estiver ativado, o dipositivo fica esperando a conexao do AVL.
                        // Se o originador da requisição de envio da IP e porta for o AVL Data,
                        // a propriedade AVLConectado será true.
                        // Se a propriedade estiver true, executa primeiro o download das configurações e  
                        // depois registra o dispositivo no servidor, caso contrário, não poderá efetuar o 
                        // download das configurações, enquanto o dispositivo não for registrado no servidor.
                        if (!_userSessionService.AvlConectado)
                        {
                            errorMessage = ConfiguracaoResource.ErrorRegistrarDevice;
                            
                            await RegisterDeviceOnServer();

                            errorMessage = ConfiguracaoResource.ErrorDownloadConfiguracao;

                            await LoadConfiguracoes(realm);
                        }
                        else
                        {
                            errorMessage = ConfiguracaoResource.ErrorDownloadConfiguracao;

                            await LoadConfiguracoes(realm);

                            errorMessage = ConfiguracaoResource.ErrorRegistrarDevice;

                            await RegisterDeviceOnServer();
                        }

                        // Vehicles and drivers come after the configuration because
                        // LoadConfiguracoes can fill an empty session CNPJ from the CNE flag, and
                        // _cnpj reads it here.
                        errorMessage = ConfiguracaoResource.ErrorDownloadVeiculos;

                        await LoadVeiculos(realm);

                        errorMessage = ConfiguracaoResource.ErrorDownloadMotorista;

                        await LoadMotorista(realm);

                        // Schedule links and contingencies are downloaded only when the app runs
                        // as the MONITRIIP type.
                        if (_opAssistTypeService.OpAssistType == OpAssistType.MONITRIIP)
                        {
                            errorMessage = ConfiguracaoResource.ErrorDownloadVinculacao;

                            await LoadVinculacoesAsync(realm);

                            errorMessage = ConfiguracaoResource.ErrorDownloadContingencia;

                            await LoadContingenciasAsync(realm);
                        }

                        // This query runs inside the open write transaction, so it sees the
                        // applications LoadConfiguracoes just wrote. If the server returned null,
                        // it sees the previous set.
                        var hasNavegador = realm.All<Aplicacao>()
                                                .Any(w => w.Identificador == "NAV");
                                               

                        if (hasNavegador)
                        {
                            errorMessage = ConfiguracaoResource.ErrorDownloadSetor;

                            await _setorSharedService.LoadSetorAsync();
                        }

                        // GetOperacaoCnpj returns null when there is no MTR or MTF application and
                        // an empty array when none of them has a CNE flag. Both cases skip the
                        // line download.
                        var operacoesCnpj = await GetOperacaoCnpj(realm);

                        if (operacoesCnpj?.Any() == true)
                        {
                            errorMessage = ConfiguracaoResource.ErrorDownloadLinhas;
                            await _monitriipSharedService.LoadLinhasAsync(operacoesCnpj.ToArray());
                        }

                        if (realm.All<Aplicacao>().Any(a => a.Identificador == "CHT"))
                        {
                            errorMessage = ConfiguracaoResource.ErrorDownloadAlertas;
                            await _chatSharedService.LoadAlertasAsync();
                        }

                        // Reaching this line means every step succeeded. An exception skips it,
                        // and disposing the transaction uncommitted discards every write above.
                        tran.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                // The server address goes to analytics with the original exception. The caller
                // gets only a new ExceptionHelper whose text names the failing step.
                var registerDetails = new Dictionary<string, string>
                {
                    { "Server", _userSessionService.IpPorta }
                };

                _analyticsService.RegisterError(ex, registerDetails);

                throw new ExceptionHelper($"Problemas ao efetuar {errorMessage}");
            }
        }

        /// <summary>
        /// Null response: stored configuration stays untouched. Otherwise the five configuration
        /// tables are cleared and rebuilt from the response. Add with update true replaces any
        /// object that has the same primary key.
        /// </summary>
        private async Task LoadConfiguracoes(Realm realm)
        {
            var configuracoes = await Api.GetConfiguracaoAppAsync(_userSessionService.AccessToken, _userSessionService.AppType);

            if (configuracoes != null)
            {
                // Clearing all five tables first means applications, flags, rest applications and
                // macro entries from configurations the server no longer returns do not stay
                // behind.
                realm.RemoveAll<ConfiguracaoApp>();
                realm.RemoveAll<Aplicacao>();
                realm.RemoveAll<AplicacaoDescanso>();
                realm.RemoveAll<FlagAplicacao>();
                realm.RemoveAll<TabelaDinamica>();

                foreach (var config in configuracoes)
                {
                    var configApp = ToConfiguracaoApp(config);
                    realm.Add(configApp, true);

                    // Each application is linked to the configuration just added. GetOperacaoCnpj
                    // later reads the operation id through this link. A null Aplicacoes or
                    // MacroConfig list throws here, and LoadConfiguracoesFromServer reports that
                    // throw as a configuration download error.
                    foreach (var aplicacaoResult in config.Aplicacoes)
                    {
                        var aplicacao = ToAplicacao(aplicacaoResult);
                        aplicacao.ConfiguracaoApp = configApp;

                        // The server's key/value dictionary becomes FlagAplicacao rows in the
                        // application's Configuracoes list. One of these keys is CNE, which is
                        // read further down.
                        ToConfiguracoes(aplicacaoResult.Configuracoes)
                            .ForEach(x => aplicacao.Configuracoes.Add(x));

                        realm.Add(aplicacao, true);
                    }

                    foreach (var tabelaDinamicaResult in config.MacroConfig)
                    {
                        var tabelaDinamica = ToTabelaDinamica(tabelaDinamicaResult);
                        tabelaDinamica.ConfiguracaoApp = configApp;
                        realm.Add(tabelaDinamica, true);
                    }
                }
                // Used only when the session has no CNPJ yet. The value of the first stored CNE
                // flag, from any application, becomes the company CNPJ for the requests that
                // follow.
                if (string.IsNullOrEmpty(_userSessionService.CnpjEmpresa))
                {
                    var cne = realm.All<FlagAplicacao>().FirstOrDefault(f => f.Key == "CNE").Value;
                    _userSessionService.SetCnpjEmpresa(cne);
                }

            }
        }

        #endregion

        #region Load Veiculos

        /// <summary>
        /// Replaces every stored vehicle with the server list and then notifies the session. A null
        /// response skips both, so the session is not told about any update.
        /// </summary>
        private async Task LoadVeiculos(Realm realm)
        {
            var veiculoResults = await Api.GetVeiculosAsync(_userSessionService.AccessToken, _userSessionService.AppType, _cnpj);

            if (veiculoResults != null)
            {
                realm.RemoveAll<Veiculo>();

                foreach (var veiculoResult in veiculoResults)
                {
                    // GetVeiculo<Veiculo> turns the API result into the Realm entity before it is
                    // stored.
                    var veiculo = veiculoResult.GetVeiculo<Veiculo>();
                    realm.Add(veiculo, true);
                }
                _userSessionService.VeiculoAtualizado();
            }
        }

        /// <summary>
        /// Stand-alone vehicle refresh in its own write transaction. The transaction commits only
        /// if LoadVeiculos returns without throwing.
        /// </summary>
        public async Task LoadVeiculosFromServer()
        {
            using (var realm = GetRealmInstance())
            using (var tran = realm.BeginWrite())
            {
                await LoadVeiculos(realm);
                tran.Commit();
            }
        }

        #endregion

        #region Load Motorista
        /// <summary>
        /// Stand-alone driver refresh in its own transaction, with the same commit rule as
        /// LoadVeiculosFromServer.
        /// </summary>
        public async Task LoadMotoristasFromServer()
        {
            using (var realm = GetRealmInstance())
            using (var tran = realm.BeginWrite())
            {
                await LoadMotorista(realm);
                tran.Commit();
            }
        }
        /// <summary>
        /// Same replace-all pattern as LoadVeiculos, for drivers. MotoristaAtualizado is called
        /// only when the server returned a list.
        /// </summary>
        private async Task LoadMotorista(Realm realm)
        {
            var motoristaResults = await Api.GetMotoristasAsync(_userSessionService.AccessToken, _userSessionService.AppType, _cnpj);

            if (motoristaResults != null)
            {
                realm.RemoveAll<Motorista>();

                foreach (var motoristaResult in motoristaResults)
                {
                    var motorista = motoristaResult.GetMotorista<Motorista>();
                    realm.Add(motorista, true);
                }

                _userSessionService.MotoristaAtualizado();
            }

        }


        #endregion

        #region AVL

        /// <summary>
        /// The server is called only when VincularDeviceAvl allows it. The session flag is set
        /// after that call returns, so a failed call leaves the flag false and a later attempt
        /// tries again.
        /// </summary>
        public async Task EfetuarVinculoDeviceAvl(int operacaoId)
        {
            if(VincularDeviceAvl(operacaoId))
            {
                await Api.VincularDeviceAvlAsync(_userSessionService.AccessToken, _userSessionService.AppType);
                _userSessionService.SetDeviceVinculadoAVL(true);
            }
        }

        #endregion

        #region Load Vinculacao

        /// <summary>
        /// Both downloads share one transaction. If contingencies fail, the schedule links written
        /// just before are discarded as well.
        /// </summary>
        public async Task LoadVinculacoesFromServer()
        {
            using (var realm = GetRealmInstance())
            using (var tran = realm.BeginWrite())
            {

                await LoadVinculacoesAsync(realm);
                await LoadContingenciasAsync(realm);

                tran.Commit();
            }
        }

        /// <summary>
        /// This request sends only the digits-only CNPJ, with no access token or app type.
        /// </summary>
        private async Task LoadVinculacoesAsync(Realm realm)
        {
            var vinculacaoResults = await Api.GetVinculacoesAsync(_cnpj);

            if (vinculacaoResults != null)
            {
                realm.RemoveAll<Vinculacao>();

                foreach (var vinculacaoResult in vinculacaoResults)
                {
                    var vinculacao = ToVinculacao(vinculacaoResult);

                    // Days of the week are copied into the entity's list. Coletores is optional,
                    // and a null value leaves that list empty.
                    vinculacaoResult.DiasDaSemana.ToList().ForEach(d => vinculacao.DiasDaSemana.Add(d));

                    if (vinculacaoResult.Coletores != null)
                    {
                        vinculacaoResult.Coletores.ToList().ForEach(c => vinculacao.Coletores.Add(c));
                    }

                    // Add with update false inserts each row without replacing anything. The table
                    // was emptied just above.
                    realm.Add(vinculacao, update: false);
                }
            }
        }

        /// <summary>
        /// Replace-all download of contingency records, with the same null rule as the schedule
        /// links.
        /// </summary>
        private async Task LoadContingenciasAsync(Realm realm)
        {
            var contingenciaResults = await Api.GetContingenciaAsync(_cnpj);

            if (contingenciaResults != null)
            {
                realm.RemoveAll<Contingencia>();

                foreach (var contingenciaResult in contingenciaResults)
                {
                    var contingencia = ToContingencia(contingenciaResult);
                    realm.Add(contingencia, update: false);
                }
            }
        }

        #endregion

        #region Operações Data

        /// <summary>
        /// Runs synchronously despite being async: true when at least one configuration is stored
        /// locally.
        /// </summary>
        public async Task<bool> HasConfiguracoesDisponiveis()
        {
            var result = GetRealmInstance().All<ConfiguracaoApp>();
            return result.Count() > 0;
        }

        /// <summary>
        /// The configurations are read into a list now. The wrappers themselves are built lazily,
        /// when the caller enumerates the result.
        /// </summary>
        public async Task<IEnumerable<ConfiguracaoAppWrapper>> GetConfiguracoesDisponiveis()
        {
            var results = GetRealmInstance().All<ConfiguracaoApp>().ToList();
            return results.Select(c => ToConfiguracaoWrapper(c));
        }

       

        /// <summary>
        /// Gives one pair per "MTR" or "MTF" application: the operation id and that application's
        /// "CNE" flag value. Applications without a "CNE" flag are skipped.
        /// </summary>
        private async Task<IEnumerable<KeyValueParameter<int, string>>> GetOperacaoCnpj(Realm realm)
        {
            // Only MTR and MTF applications are considered. For example, MTR in operation 3 with
            // CNE "X" plus MTF in operation 5 without CNE yields the single pair (3, "X").
            var apps = realm.All<Aplicacao>()
                       .Where(w => w.Identificador == "MTR"
                                || w.Identificador == "MTF").ToList();

            if (apps.Any())
            {
                return apps.Where(s => s.Configuracoes.Any(w => w.Key == "CNE"))
                           .Select(s => new KeyValueParameter<int, string>(s.ConfiguracaoApp.IdOperacao,
                                                                           s.Configuracoes.FirstOrDefault(w => w.Key == "CNE").Value))
                           .ToArray();
            }

            // Null, not an empty sequence, when no MTR or MTF application is stored.
            return null;
        }

        /// <summary>
        /// Opens its own Realm for callers outside a transaction. The private overload's ToArray
        /// builds the pairs before this using block disposes the Realm.
        /// </summary>
        public async Task<IEnumerable<KeyValueParameter<int, string>>> GetOperacaoCnpj()
        {
            using (var realm = GetRealmInstance())
            {
                return await GetOperacaoCnpj(realm);
            }
        }

        /// <summary>
        /// True when any stored configuration contains an APT application, whatever the operation.
        /// </summary>
        public bool EfetuarDownloadMacro()
        {
            using (var realm = GetRealmInstance())
            {
                return realm.All<Aplicacao>().Any(a => a.Identificador == "APT");
            }
        }

        /// <summary>
        /// False once the session records the device as linked. Otherwise true only if the given
        /// operation has an APT or CHT application.
        /// </summary>
        public bool VincularDeviceAvl(int operacaoId)
        {
            if (_userSessionService.DeviceVinculadoAVL)
                return false;

            using (var realm = GetRealmInstance())
            {
                // AsEnumerable switches to in-memory LINQ, so SelectMany runs over the matched
                // configurations.
                return realm.All<ConfiguracaoApp>()
                    .Where(c => c.IdOperacao == operacaoId)
                    .AsEnumerable()
                    .SelectMany(c => c.Aplicacoes)
                    .Any(a => a.Identificador == "APT" || a.Identificador == "CHT");
            }
        }

        /// <summary>
        /// Checks only the first stored configuration for the session's operation. A missing
        /// configuration or application list yields false.
        /// </summary>
        public bool PossuiChat()
        {
            using (var realm = GetRealmInstance())
            {
                // Convert.ToInt16 throws for an operation id outside the Int16 range.
                var operacaoId = Convert.ToInt16(_userSessionService.IdOperacao);
                return realm.All<ConfiguracaoApp>()
                            .FirstOrDefault(w => w.IdOperacao == operacaoId)?
                            .Aplicacoes?
                            .FirstOrDefault(w => w.Identificador == "CHT") != null;
            }
        }
        /// <summary>
        /// Same lookup as PossuiChat, for the NAV application.
        /// </summary>
        public bool PossuiNavegador()
        {
            using (var realm = GetRealmInstance())
            {
                var operacaoId = Convert.ToInt16(_userSessionService.IdOperacao);
                return realm.All<ConfiguracaoApp>()
                            .FirstOrDefault(c => c.IdOperacao == operacaoId)?
                            .Aplicacoes?
                            .FirstOrDefault(a => a.Identificador == "NAV") != null;
            }
        }

        #endregion

        #region Mapping

        /// <summary>
        /// Copies only scalar fields. LoadConfiguracoes links the applications and macro entries
        /// afterwards.
        /// </summary>
        private ConfiguracaoApp ToConfiguracaoApp(ConfiguracaoAppResult configResult)
        {
            var configuracaoApp = new ConfiguracaoApp
            {
                Id = configResult.Id,
                IdOperacao = configResult.IdOperacao,
                Descricao = configResult.Descricao,
                AplicacaoInicial = configResult.AplicacaoInicial
            };

            return configuracaoApp;
        }

        /// <summary>
        /// The rest application is mapped as a separate object. Flags are added by the caller, not
        /// here.
        /// </summary>
        private Aplicacao ToAplicacao(AplicacaoResult aplicacaoResult)
        {
            var aplicacao = new Aplicacao
            {
                Id = aplicacaoResult.Id,
                Identificador = aplicacaoResult.Identificador,
                Descricao = aplicacaoResult.Descricao,
                ExibirEmMovimento = aplicacaoResult.ExibirEmMovimento,
                TempoDescanso = aplicacaoResult.TempoDescanso,
                Descanso = ToAplicacaoDescanso(aplicacaoResult.AplicacaoDescanso)
            };

            return aplicacao;
        }

        /// <summary>
        /// Each dictionary entry becomes one flag. Key/value pairing is kept, but the order follows
        /// the dictionary's enumeration.
        /// </summary>
        private List<FlagAplicacao> ToConfiguracoes(Dictionary<string, string> configs)
        {
            return configs.Select(s => new FlagAplicacao
            {
                Key = s.Key,
                Value = s.Value
            })
                .ToList();
        }

        private TabelaDinamica ToTabelaDinamica(TabelaDinamicaResult tabelaDinamicaResult)
        {
            return new TabelaDinamica
            {
                Id = tabelaDinamicaResult.Id,
                CodigoTabela = tabelaDinamicaResult.CodigoTabela,
                PosicaoMacro = tabelaDinamicaResult.PosicaoMacro
            };
        }

        private AplicacaoDescanso ToAplicacaoDescanso(AplicacaoResult aplicacaoDescansoResult)
        {
            return new AplicacaoDescanso
            {
                Id = aplicacaoDescansoResult.Id,
                Descricao = aplicacaoDescansoResult.Descricao,
                Identificador = aplicacaoDescansoResult.Identificador
            };
        }

        /// <summary>
        /// The visit period start and end are stored as text produced by ToString on the result's
        /// values.
        /// </summary>
        private Vinculacao ToVinculacao(VinculacaoResult vinculacaoResult)
        {
            var vinculaca = new Vinculacao
            {
                Id = vinculacaoResult.Id,
                Codigo = vinculacaoResult.Codigo,
                MatriculaMotorista = vinculacaoResult.MatriculaMotorista,
                CodigoOperacao = vinculacaoResult.CodigoOperacao,
                CodigoSetor = vinculacaoResult.CodigoSetor,
                CodigoMacro = vinculacaoResult.CodigoMacro,
                CodigoRota = vinculacaoResult.CodigoRota,
                CodigoPeriodoVisita = vinculacaoResult.CodigoPeriodoVisita,
                DescricaoPeriodoVisita = vinculacaoResult.DescricaoPeriodoVisita,
                DescricaoOperacao = vinculacaoResult.DescricaoOperacao,
                DescricaoSetor = vinculacaoResult.DescricaoSetor,
                DescricaoRota = vinculacaoResult.DescricaoRota,
                PeriodoVisita = vinculacaoResult.PeriodoVisita,
                InicioPeriodoVisita = vinculacaoResult.InicioPeriodoVisita.ToString(),
                FimPeriodoVisita = vinculacaoResult.FimPeriodoVisita.ToString()
            };

            return vinculaca;
        }

        private Contingencia ToContingencia(ContingenciaResult contingenciaResult)
        {
            var contingencia = new Contingencia
            {
                Id = contingenciaResult.Id,
                Codigo = contingenciaResult.Codigo,
                MatriculaMotorista = contingenciaResult.MatriculaMotorista,
                Data = contingenciaResult.Data
            };

            return contingencia;
        }

        /// <summary>
        /// Applications are read into a list before projection. The nested wrappers are built
        /// lazily through Select.
        /// </summary>
        private ConfiguracaoAppWrapper ToConfiguracaoWrapper(ConfiguracaoApp configuracao)
        {
            return new ConfiguracaoAppWrapper
            {
                Id = configuracao.Id,
                Descricao = configuracao.Descricao,
                IdOperacao = configuracao.IdOperacao,
                AplicacaoInicial = configuracao.AplicacaoInicial,
                Aplicacoes = configuracao.Aplicacoes.ToList()
                                                    .Select(a => ToAplicacaoWrapper(a)),
                MacroConfig = ToTabelaDinamicaWrapper(configuracao.MacroConfig.ToList())
            };
        }

        /// <summary>
        /// The application's rest wrapper and flag wrappers are mapped by the helpers below.
        /// </summary>
        private AplicacaoWrapper ToAplicacaoWrapper(Aplicacao aplicacao)
        {
            return new AplicacaoWrapper
            {
                Id = aplicacao.Id,
                Descricao = aplicacao.Descricao,
                Identificador = aplicacao.Identificador,
                TempoDescanso = aplicacao.TempoDescanso,
                ExibirEmMovimento = aplicacao.ExibirEmMovimento,
                Descanso = ToAplicacaoDescansoWrapper(aplicacao.Descanso),
                Configuracoes = ToFlagAplicacaoWrapper(aplicacao.Configuracoes)
            };
        }

        private AplicacaoDescansoWrapper ToAplicacaoDescansoWrapper(AplicacaoDescanso aplicacaoDescanso)
        {
            return new AplicacaoDescansoWrapper
            {
                Id = aplicacaoDescanso.Id,
                Identificador = aplicacaoDescanso.Identificador,
                Descricao = aplicacaoDescanso.Descricao
            };
        }

        /// <summary>
        /// Deferred projection: the macro entries are read when the result is enumerated.
        /// </summary>
        private IEnumerable<TabelaDinamicaWrapper> ToTabelaDinamicaWrapper(IEnumerable<TabelaDinamica> tabelasDinamicas)
        {
            return tabelasDinamicas.Select(t => new TabelaDinamicaWrapper
            {
                Id = t.Id,
                CodigoTabela = t.CodigoTabela,
                PosicaoMacro = t.PosicaoMacro
            });
        }

        /// <summary>
        /// Deferred projection over the flag list. Values are read from the stored objects on
        /// enumeration.
        /// </summary>
        private IEnumerable<FlagAplicacaoWrapper> ToFlagAplicacaoWrapper(IEnumerable<FlagAplicacao> flagsAplicacao)
        {
            return flagsAplicacao.Select(f => new FlagAplicacaoWrapper
            {
                Key = f.Key,
                Value = f.Value
            });
        }

        #endregion
    }
}
