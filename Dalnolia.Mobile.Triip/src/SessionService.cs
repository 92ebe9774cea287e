/*
 * Holds the state of a driver's trip workflow and persists each piece as a string in local
 * key-value storage, so a new instance rebuilds the same state through LoadData in its
 * constructor. Setters change the in-memory field and its storage key together, and several also
 * advance SessionState, which records the step the flow has reached. Driver, vehicle, session
 * times, address and company data are not stored here but read live from the injected user session
 * service. IniciarViagem moves the trip being edited into the list of running trips under its own
 * GUID, PararViagem removes one by GUID, and FinalizarViagem clears most keys and reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Newtonsoft.Json;

namespace Dalnolia.Mobile.Triip
{
    public class SessionService : ISessionService
    {
        /// <summary>
        /// Storage keys; each holds the string form of one field below, and FinalizarViagem clears
        /// every one of them except SentidoLinhaKey, HorarioInicioSessaoKey, HorarioFimSessaoKey
        /// and GuidViagemEmEdicaoKey.
        /// </summary>
        public const string ServicoCodigoKey = "triip_servico_codigo_key";
        public const string CodigoAnttKey = "triip_codigo_antt_key";
        public const string ProgramacaoCodigoKey = "triip_programacao_codigo_key";
        public const string DataHoraViagemKey = "triip_data_hora_viagem_key";
        public const string HorarioInicioSessaoKey = "triip_horario_inicio_sessao_key";
        public const string HorarioFimSessaoKey = "triip_horario_fim_sessao_key";
        public const string TipoViagemKey = "triip_tipo_viagem_key";
        public const string SessionStateKey = "triip_session_state_key";
        public const string TipoResumoKey = "triip_tipo_resumo_key";
        public const string SentidoLinhaKey = "triip_sentido_linha_key";
        public const string TipoAplicacaoKey = "triip_tipo_aplicacao_key";
        public const string CodigoAutorizacaoKey = "triip_codigo_autorizacao_key";
        public const string ViagemTransbordoKey = "triip_viagem_transbordo_key";
        public const string DataBilheteAtualizadoKey = "triip_data_bilhete_atualizado_key";
        public const string DataLinhaAtualizadoKey = "triip_data_linha_atualizado_key";
        public const string UsuarioUtilizouMonitriipKey = "usuario_utilizou_monitriip_key";
        public const string ViagemEmExecucaoKey = "triip_viagem_em_execucao_key";
        public const string GuidSessaoKey = "triip_guid_sessao_key";
        public const string GuidViagemEmEdicaoKey = "triip_guid_viagem_em_edicao";

        /// <summary>
        /// Local storage is where this class persists its own fields; the user session service
        /// supplies the driver, vehicle and session data that it only passes through.
        /// </summary>
        private readonly ILocalStorageService _localStorageService;
        private readonly IOpAssistUserSessionService _userSessionService;
        private SessionState _sessionState;
        private bool _usuarioUtilizouMonitriip;
        private bool _viagemTransbordo;
        private string[] _servicosCodigo;
        private string[] _programacaoEmEdicaoCodigo;
        private int? _sentidoLinha;
        private string _codigoAntt;
        private string _tipoViagem;
        private string _codigoAutorizacao;
        private DateTimeOffset _dataHoraViagem;
        private TipoResumo _tipoResumo;
        private TipoAplicacao _tipoAplicacao;
        private LinhaAtualizacaoBilhete[] _bilheteAtualizado;
        private DateTime? _dataAtualizacaoLinha;
        private ViagemEmExecucao[] _viagemEmExecucao;
        private ViagemEmExecucao _viagemEmEdicao;
        private string _guidSessao;
        private string _guidViagemEmEdicao;

        public SessionState SessionState
        {
            get
            {
                return _sessionState;
            }
        }

        /// <summary>
        /// Any TipoResumo other than Comecar counts as a trip in progress; FinalizarViagem sets it
        /// back to Comecar.
        /// </summary>
        public bool IsViagemEmAndamento
        {
            get
            {
                return _tipoResumo != TipoResumo.Comecar;
            }
        }

        public bool UsuarioUtilizouMonitriip
        {
            get
            {
                return _usuarioUtilizouMonitriip;
            }
        }

        public bool ViagemTransbordo
        {
            get
            {
                return _viagemTransbordo;
            }
        }

        /// <summary>
        /// This and the driver, vehicle, CNPJ and session-time properties below read straight from
        /// the user session service on each access, so they are never stored under this class's
        /// keys.
        /// </summary>
        public string IpPorta
        {
            get
            {
                return _userSessionService.IpPorta;
            }
        }

        public string[] ServicosCodigo
        {
            get
            {
                return _servicosCodigo;
            }
        }

        public string[] ProgramacoesEmEdicaoCodigo
        {
            get
            {
                return _programacaoEmEdicaoCodigo;
            }
        }

        public int? SentidoLinha
        {
            get
            {
                return _sentidoLinha;
            }
        }

        public string CodigoAntt
        {
            get
            {
                return _codigoAntt;
            }
        }

        public string TipoViagem
        {
            get
            {
                return _tipoViagem;
            }
        }

        public string CodigoAutorizacao
        {
            get
            {
                return _codigoAutorizacao;
            }
        }

        public string CnpjOperacaoEmpresa
        {
            get
            {
                return _userSessionService.CnpjOperacao;
            }
        }

        public MotoristaWrapper Motorista
        {
            get
            {
                return _userSessionService.Motorista;
            }
        }

        public MotoristaWrapper MotoristaAnterior
        {
            get
            {
                return _userSessionService.MotoristaAnterior;
            }
        }

        public VeiculoWrapper Veiculo
        {
            get
            {
                return _userSessionService.Veiculo;
            }
        }

        public VeiculoWrapper VeiculoAnterior
        {
            get
            {
                return _userSessionService.VeiculoAnterior;
            }
        }

        public DateTimeOffset DataHoraViagem
        {
            get
            {
                return _dataHoraViagem;
            }
        }

        public DateTimeOffset HoraInicioSessao
        {
            get
            {
                return _userSessionService.HoraInicioSessao;
            }
        }

        public DateTimeOffset HoraFimSessao
        {
            get
            {
                return _userSessionService.HoraFimSessao;
            }
        }

        public TipoResumo TipoResumo
        {
            get
            {
                return _tipoResumo;
            }
        }

        public TipoAplicacao TipoAplicacao
        {
            get
            {
                return _tipoAplicacao;
            }
        }

        public LinhaAtualizacaoBilhete[] BilheteAtualizado
        {
            get
            {
                return _bilheteAtualizado;
            }
        }

        public DateTime? DataAtualizacaoLinha
        {
            get
            {
                return _dataAtualizacaoLinha;
            }
        }

        public ViagemEmExecucao[] ViagemEmExecucao
        {
            get
            {
                return _viagemEmExecucao;
            }
        }

        public ViagemEmExecucao ViagemEmEdicao
        {
            get
            {
                return _viagemEmEdicao;
            }
        }

        public string GuidSessao
        {
            get
            {
                return _guidSessao;
            }
        }

        public string GuidViagemEmEdicao
        {
            get
            {
                return _guidViagemEmEdicao;
            }
        }

        /// <summary>
        /// Loading happens in the constructor, so the state a caller sees is whatever storage held
        /// when this instance was created.
        /// </summary>
        public SessionService(ILocalStorageService localStorageService, IOpAssistUserSessionService userSessionService)
        {
            _localStorageService = localStorageService;
            _userSessionService = userSessionService;

            LoadData();
        }

        private void LoadData()
        {
            // Code arrays are stored as one comma-joined string, for example {"12","34"} as
            // "12,34", and split back here; a missing key leaves the field null, and if storage
            // gives back an empty string, Split yields one empty entry rather than an empty array.
            _servicosCodigo = _localStorageService[SessionService.ServicoCodigoKey]?.Split(',');
            _programacaoEmEdicaoCodigo = _localStorageService[SessionService.ProgramacaoCodigoKey]?.Split(',');
            _tipoViagem = _localStorageService[SessionService.TipoViagemKey];
            _codigoAutorizacao = _localStorageService[SessionService.CodigoAutorizacaoKey];
            _guidSessao = _localStorageService[SessionService.GuidSessaoKey];
            _guidViagemEmEdicao = _localStorageService[SessionService.GuidViagemEmEdicaoKey];
            _codigoAntt = _localStorageService[SessionService.CodigoAnttKey];

            // The session GUID is made once and persisted, so it survives restarts;
            // FinalizarViagem clears its key, which makes the next LoadData create a fresh one.
            if (string.IsNullOrEmpty(_guidSessao))
            {
                var guid = Guid.NewGuid().ToString();
                _localStorageService[SessionService.GuidSessaoKey] = guid;
                _guidSessao = guid;
            }

            // The GUID of the trip being edited is created only when none is stored, and
            // FinalizarViagem does not clear its key, so it carries over into the next session.
            if (string.IsNullOrEmpty(_guidViagemEmEdicao))
            {
                StartGuidViagem();
            }

            var viagemEmExecucao = _localStorageService[SessionService.ViagemEmExecucaoKey];
            if (!string.IsNullOrEmpty(viagemEmExecucao))
            {
                // Holds the list written by IniciarViagem and PararViagem, newest trip first.
                _viagemEmExecucao = JsonConvert.DeserializeObject<ViagemEmExecucao[]>(viagemEmExecucao);
            }

            var sentidoLinha = _localStorageService[SessionService.SentidoLinhaKey];
            if (!string.IsNullOrEmpty(sentidoLinha))
            {
                // Enum and integer values are saved as their int text and read back with
                // Convert.ToInt16, so text outside the Int16 range throws OverflowException and
                // non-numeric text throws FormatException.
                _sentidoLinha = Convert.ToInt16(sentidoLinha);
            }

            var sessionState = _localStorageService[SessionService.SessionStateKey];
            if (!string.IsNullOrEmpty(sessionState))
            {
                _sessionState = (SessionState)Convert.ToInt16(sessionState);
            }

            var tipoResumo = _localStorageService[SessionService.TipoResumoKey];
            if (!string.IsNullOrEmpty(tipoResumo))
            {
                _tipoResumo = (TipoResumo)Convert.ToInt16(tipoResumo);
            }

            var tipoAplicacao = _localStorageService[SessionService.TipoAplicacaoKey];
            if (!string.IsNullOrEmpty(tipoAplicacao))
            {
                _tipoAplicacao = (TipoAplicacao)Convert.ToInt16(tipoAplicacao);
            }

            var dataHoraViagem = _localStorageService[SessionService.DataHoraViagemKey];
            if (!string.IsNullOrEmpty(dataHoraViagem))
            {
                // The value was written with DateTimeOffset.ToString() in SetDataHoraViagem, so it
                // follows the current culture's default format and is parsed back under
                // current-culture rules.
                _dataHoraViagem = DateTimeOffset.Parse(dataHoraViagem);
            }

            var viagemTransbordo = _localStorageService[SessionService.ViagemTransbordoKey];
            if (!string.IsNullOrEmpty(viagemTransbordo))
            {
                // bool.ToString() writes "True" or "False", which both Convert.ToBoolean here and
                // Boolean.Parse below accept.
                _viagemTransbordo = Convert.ToBoolean(viagemTransbordo);
            }

            var bilheteAtualizado = _localStorageService[SessionService.DataBilheteAtualizadoKey];
            if (!string.IsNullOrEmpty(bilheteAtualizado))
            {
                _bilheteAtualizado = JsonConvert.DeserializeObject<LinhaAtualizacaoBilhete[]>(bilheteAtualizado);
            }

            var dataAtualizacaoLinha = _localStorageService[SessionService.DataLinhaAtualizadoKey];
            if (!string.IsNullOrEmpty(dataAtualizacaoLinha))
            {
                // Written by LinhaAtualizada with the culture-dependent default ToString and
                // parsed back the same way.
                _dataAtualizacaoLinha = DateTime.Parse(dataAtualizacaoLinha);
            }

            var usuarioUtilizouMonitriip = _localStorageService[SessionService.UsuarioUtilizouMonitriipKey];
            if (!string.IsNullOrEmpty(usuarioUtilizouMonitriip))
            {
                _usuarioUtilizouMonitriip = Boolean.Parse(usuarioUtilizouMonitriip);
            }
        }

        /// <summary>
        /// Replaces the editing GUID in both storage and memory; IniciarViagem calls this after
        /// copying the old GUID into the started trip, so each running trip keeps a distinct GUID.
        /// </summary>
        private void StartGuidViagem()
        {
            var guidViagem = Guid.NewGuid().ToString();
            _localStorageService[SessionService.GuidViagemEmEdicaoKey] = guidViagem;
            _guidViagemEmEdicao = guidViagem;
        }

        public void SetServicosCodigo(string[] codigo, string codigoAntt)
        {
            // Storing the service codes moves the flow to Destino; the ANTT code is written to the
            // field and to storage in one chained assignment.
            Set(ref _servicosCodigo, SessionService.ServicoCodigoKey, codigo, SessionState.Destino);
            
            _localStorageService[SessionService.CodigoAnttKey] = _codigoAntt = codigoAntt;
        }

        public void SetSentidoLinhaBus(int codigo)
        {
            SetSentidoLinha(codigo, SessionState.TipoViagem);
        }

        public void SetSentidoLinhaFretamento(int codigo)
        {
            SetSentidoLinha(codigo, SessionState.Resumo);
        }

        /// <summary>
        /// The bus path moves the flow to TipoViagem, while fretamento skips straight to Resumo;
        /// the code is stored as int text and read back with Convert.ToInt16.
        /// </summary>
        void SetSentidoLinha(int codigo, SessionState session)
        {
            _sentidoLinha = codigo;
            _sessionState = session;

            _localStorageService[SessionService.SentidoLinhaKey] = codigo.ToString();
            _localStorageService[SessionService.SessionStateKey] = ((int)session).ToString();
        }

        public void SetCodigoAutorizacao(string codigo)
        {
            _codigoAutorizacao = codigo;
            _localStorageService[SessionService.CodigoAutorizacaoKey] = codigo;
            // Entering an authorization code returns the flow to Destino, the same state that
            // SetServicosCodigo sets.
            _sessionState = SessionState.Destino;
            _localStorageService[SessionService.SessionStateKey] = ((int)_sessionState).ToString();
        }

        public void SetProgramacoesEmEdicaoCodigo(string[] codigo)
        {
            Set(ref _programacaoEmEdicaoCodigo, SessionService.ProgramacaoCodigoKey, codigo, SessionState.Resumo);
        }

        /// <summary>
        /// Storage is written before the fields, all three keys together, so a reload after this
        /// call lands in Resumo with the same date and trip type.
        /// </summary>
        public void SetDataHoraViagem(DateTimeOffset dataHoraViagem, string codigoTipoViagem)
        {
            _localStorageService[SessionService.SessionStateKey] = ((int)SessionState.Resumo).ToString();
            _localStorageService[SessionService.DataHoraViagemKey] = dataHoraViagem.ToString();
            _localStorageService[SessionService.TipoViagemKey] = codigoTipoViagem;
            _sessionState = SessionState.Resumo;
            _dataHoraViagem = dataHoraViagem;
            _tipoViagem = codigoTipoViagem;
        }

        public void SetTipoAplicacao(TipoAplicacao tipoAplicacao)
        {
            _tipoAplicacao = tipoAplicacao;
            _localStorageService[SessionService.TipoAplicacaoKey] = ((int)tipoAplicacao).ToString();
        }

        public void ValidarViagemTransbordo()
        {
            // A transfer is flagged only when an earlier vehicle exists and differs from the
            // current one under VeiculoWrapper's != operator; with no earlier vehicle the flag is
            // cleared.
            var viagemTransbordo = this.VeiculoAnterior != null && this.VeiculoAnterior != this.Veiculo;

            SetViagemTransbordo(viagemTransbordo);
        }

        /// <summary>
        /// Called once a transfer trip has begun, so the flag does not stay raised for later trips.
        /// </summary>
        public void ViagemTransbordoIniciada()
        {
            SetViagemTransbordo(false);
        }

        private void SetViagemTransbordo(bool value)
        {
            _viagemTransbordo = value;
            _localStorageService[SessionService.ViagemTransbordoKey] = _viagemTransbordo.ToString();
        }

        /// <summary>
        /// Any call also marks that the user has used Monitriip, a mark only FinalizarViagem
        /// removes from storage.
        /// </summary>
        public void SetTipoResumo(TipoResumo value)
        {
            _tipoResumo = value;
            _localStorageService[SessionService.TipoResumoKey] = ((int)value).ToString();
            _usuarioUtilizouMonitriip = true;
            _localStorageService[SessionService.UsuarioUtilizouMonitriipKey] = true.ToString();
        }

        /// <summary>
        /// Upserts the update date for one line, matched by exact, case-sensitive string equality
        /// on Linha: starting from [{A, d1}], ("B", d2) appends to give two entries, while ("A",
        /// d3) only replaces A's date and the count stays the same.
        /// </summary>
        public void SetDataBilheteAtualizado(string linha, DateTime data)
        {
            var bilheteAtualizado = new List<LinhaAtualizacaoBilhete>();

            if(_bilheteAtualizado != null)
            {
                bilheteAtualizado.AddRange(_bilheteAtualizado);
            }

            var bilhete = bilheteAtualizado.FirstOrDefault(w => w.Linha == linha);

            if(bilhete == null)
            {
                bilheteAtualizado.Add(new LinhaAtualizacaoBilhete { Linha = linha, DataAtualizacao = data });
            }
            else
            {
                bilhete.DataAtualizacao = data;
            }

            _bilheteAtualizado = bilheteAtualizado.ToArray();
            // Both the cached array and the persisted JSON are rebuilt from the same list, so the
            // two stay in step after each call.
            _localStorageService[SessionService.DataBilheteAtualizadoKey] = JsonConvert.SerializeObject(bilheteAtualizado);
        }

        public void LinhaAtualizada()
        {
            // Uses local time from DateTime.Now, stored as culture-dependent text that LoadData
            // parses back.
            _dataAtualizacaoLinha = DateTime.Now;
            _localStorageService[SessionService.DataLinhaAtualizadoKey] = _dataAtualizacaoLinha.ToString();
        }

        /// <summary>
        /// Snapshots the values being edited into a new running trip and puts it first, so with
        /// running trips [X], starting Y gives [Y, X]; the list is persisted before a new editing
        /// GUID is issued, so the started trip keeps the previous GUID.
        /// </summary>
        public void IniciarViagem()
        {
            var viagensExecucao = new List<ViagemEmExecucao>();

            var viagem = new ViagemEmExecucao
            {
                Programacoes = this.ProgramacoesEmEdicaoCodigo,
                Servicos = this.ServicosCodigo,
                DataHoraViagem = this.DataHoraViagem,
                GuidViagem = this.GuidViagemEmEdicao,
                TipoViagem = this.TipoViagem,
                CodigoAntt = this.CodigoAntt
            };

            viagensExecucao.Add(viagem);

            if (this._viagemEmExecucao?.Any() == true)
            {
                viagensExecucao.AddRange(this._viagemEmExecucao);
            }

            _localStorageService[ViagemEmExecucaoKey] = JsonConvert.SerializeObject(viagensExecucao);

            _viagemEmExecucao = viagensExecucao.ToArray();

            StartGuidViagem();
        }

        public void PararViagem(string guidViagem)
        {
            // Removes every running trip with the given GUID; an unknown GUID leaves the list as
            // it was, while a null list makes Where throw ArgumentNullException.
            _viagemEmExecucao = _viagemEmExecucao.Where(w => w.GuidViagem != guidViagem).ToArray();

            _localStorageService[ViagemEmExecucaoKey] = JsonConvert.SerializeObject(_viagemEmExecucao);
        }

        /// <summary>
        /// Shared by the two array setters: it records the new flow state first, then stores the
        /// joined codes and updates the field through the ref parameter.
        /// </summary>
        private void Set(ref string[] var, string key, string[] value, SessionState sessionState)
        {
            _localStorageService[SessionService.SessionStateKey] = ((int)sessionState).ToString();
            _sessionState = sessionState;
            // String.Join throws ArgumentNullException on a null array, and by then the new state
            // has already been stored.
            _localStorageService[key] = String.Join(",", value);
            var = value;
        }

        /// <summary>
        /// Ends the session by nulling its storage keys and then reloading, so string and array
        /// fields read back as null and LoadData issues a new session GUID.
        /// </summary>
        public void FinalizarViagem()
        {
            _localStorageService[SessionService.ServicoCodigoKey] = null;
            _localStorageService[SessionService.ProgramacaoCodigoKey] = null;
            _localStorageService[SessionService.DataHoraViagemKey] = null;
            _localStorageService[SessionService.TipoViagemKey] = null;
            _localStorageService[SessionService.SessionStateKey] = null;
            _localStorageService[SessionService.TipoResumoKey] = null;
            _localStorageService[SessionService.TipoAplicacaoKey] = null;
            _localStorageService[SessionService.CodigoAutorizacaoKey] = null;
            _localStorageService[SessionService.ViagemTransbordoKey] = null;
            _localStorageService[SessionService.DataBilheteAtualizadoKey] = null;
            _localStorageService[SessionService.DataLinhaAtualizadoKey] = null;
            _localStorageService[SessionService.UsuarioUtilizouMonitriipKey] = null;
            _localStorageService[SessionService.ViagemEmExecucaoKey] = null;
            _localStorageService[SessionService.GuidSessaoKey] = null;
            _localStorageService[SessionService.CodigoAnttKey] = null;

            // LoadData only assigns a field when its key holds a value, so fields whose keys were
            // just cleared must be reset here by hand or they would keep their old values.
            _sessionState = SessionState.Linha;
            _tipoResumo = TipoResumo.Comecar;
            _viagemEmExecucao = null;
            _viagemTransbordo = false;
            _dataHoraViagem = default(DateTimeOffset);
            _tipoAplicacao = default(TipoAplicacao);
            _bilheteAtualizado = null;
            _dataAtualizacaoLinha = null;
            LoadData();
        }
    }
}
